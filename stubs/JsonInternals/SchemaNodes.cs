// Stand-in for Json.NET's internal schema-graph node and node collection, which 001_ExBrowser's
// GraphBuilder uses under other names (NuGet's Newtonsoft.Json keeps them internal). Only the
// members that file uses.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>The merge of one or more schemas, with merged nodes for its properties and items.</summary>
internal sealed class MergedNode
{
    private readonly ReadOnlyCollection<JsonSchema> schemas;
    private readonly Dictionary<string, MergedNode> properties = new Dictionary<string, MergedNode>();
    private readonly Dictionary<string, MergedNode> patternProperties = new Dictionary<string, MergedNode>();
    private readonly List<MergedNode> items = new List<MergedNode>();
    private MergedNode additionalProperties;
    private MergedNode additionalItems;

    public MergedNode(JsonSchema schema) : this(new[] { schema })
    {
    }

    private MergedNode(IList<JsonSchema> schemas)
    {
        this.schemas = new ReadOnlyCollection<JsonSchema>(schemas);
        Id = CreateKey(schemas);
    }

    public string Id { get; }

    /// <summary>One key for a set of schemas, whatever their order: their ids, sorted and joined.</summary>
    public static string CreateKey(IEnumerable<JsonSchema> schemas)
    {
        return string.Join("-", schemas.Select(schema => schema.GetId() ?? RuntimeId(schema)).OrderBy(id => id, System.StringComparer.Ordinal));
    }

    private static string RuntimeId(JsonSchema schema)
    {
        return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(schema).ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public MergedNode Combine(JsonSchema schema)
    {
        return new MergedNode(schemas.Union(new[] { schema }).ToList());
    }

    public ReadOnlyCollection<JsonSchema> GetSchemas() { return schemas; }

    public Dictionary<string, MergedNode> GetProperties() { return properties; }

    public Dictionary<string, MergedNode> GetPatternProperties() { return patternProperties; }

    public List<MergedNode> GetItems() { return items; }

    public MergedNode GetAdditionalProperties() { return additionalProperties; }

    public void SetAdditionalProperties(MergedNode value) { additionalProperties = value; }

    public MergedNode GetAdditionalItems() { return additionalItems; }

    public void SetAdditionalItems(MergedNode value) { additionalItems = value; }
}

/// <summary>The merged nodes built so far, by key.</summary>
internal sealed class NodeCache : KeyedCollection<string, MergedNode>
{
    protected override string GetKeyForItem(MergedNode item)
    {
        return item.Id;
    }
}
