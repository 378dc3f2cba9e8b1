/*
 * Turns a JSON schema into a tree of SchemaNode objects in two passes. BuildNode merges schemas
 * into MergedNode objects, recursing through properties, pattern properties, tuple items,
 * additional items, additional properties and extends. It caches each node under a key made from
 * its set of schemas, so repeated or self-referencing schemas reuse one node. CreateSchemaNode
 * then converts that graph, memoizing per MergedNode so that shared nodes become shared
 * SchemaNodes. Build resets both caches, so one builder can be reused for several schemas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable once CheckNamespace
sealed class GraphBuilder
{
    private MergedNode root;
    private NodeCache cache = new NodeCache();
    private Dictionary<MergedNode, SchemaNode> schemaNodes = new Dictionary<MergedNode, SchemaNode>();

    public SchemaNode Build(JsonSchema schema)
    {
        cache = new NodeCache();
        root = BuildNode(null, schema);
        schemaNodes = new Dictionary<MergedNode, SchemaNode>();
        return CreateSchemaNode(root);
    }

    public MergedNode BuildNode(MergedNode existing, JsonSchema schema)
    {
        string key;
        if (existing != null)
        {
            // Merging a schema the node already holds changes nothing, which also ends recursion
            // when an extends chain leads back to a schema already merged.
            if (existing.GetSchemas().Contains(schema))
            {
                return existing;
            }
            // Union drops duplicates, so the key stands for the combined set of schemas.
            key = MergedNode.CreateKey(existing.GetSchemas().Union(new[] { schema }));
        }
        else
        {
            key = MergedNode.CreateKey(new[]{schema});
        }
        if (cache.Contains(key))
        {
            return cache[key];
        }
        MergedNode node = existing != null ? existing.Combine(schema) : new MergedNode(schema);

        // The node is cached before its children are merged, so a child that refers back to this
        // schema finds it in the cache instead of recursing without end.
        cache.Add(node);

        MergeNamedNodes(schema.GetProperties(), node.GetProperties());
        MergeNamedNodes(schema.GetPatternProperties(), node.GetPatternProperties());
        
        if (schema.GetItems() != null)
        {
            for (int i = 0; i < schema.GetItems().Count; i++)
            {
                MergeIndexedNode(node, i, schema.GetItems()[i]);
            }

        }
        if (schema.GetAdditionalItemsSchema() != null)
        {
            MergeSecondChild(node, schema.GetAdditionalItemsSchema());
        }
        if (schema.GetAdditionalPropertiesSchema() != null)
        {
            MergeFirstChild(node, schema.GetAdditionalPropertiesSchema());
        }
        if (schema.GetExtends() != null)
        {
            foreach (JsonSchema extended in schema.GetExtends())
            {
                // Each extended schema yields a combined node that replaces node, so the returned
                // node can differ from the one cached above.
                node = BuildNode(node, extended);
            }
        }
        return node;
    }

    public void MergeNamedNodes(IDictionary<string, JsonSchema> source, IDictionary<string, MergedNode> target)
    {
        if (source != null)
        {
            foreach (var item in source)
            {
                MergeNamedNode(target, item.Key, item.Value);
            }
        }
    }

    public void MergeNamedNode(IDictionary<string, MergedNode> target, string name, JsonSchema schema)
    {
        MergedNode existing;
        // TryGetValue leaves existing null when the name is absent, so BuildNode starts a fresh
        // node.
        target.TryGetValue(name, out existing);
        target[name] = BuildNode(existing, schema);
    }

    public void MergeIndexedNode(MergedNode parent, int index, JsonSchema schema)
    {
        MergedNode existing = parent.GetItems().Count > index? parent.GetItems()[index]: null;
        MergedNode merged = BuildNode(existing, schema);
        // An index at or past the end is appended, which puts it in the right slot only when
        // indices arrive in increasing order from zero, as in BuildNode's loop.
        if (parent.GetItems().Count <= index)
        {
            parent.GetItems().Add(merged);
        }
        else
        {
            parent.GetItems()[index] = merged;
        }
    }

    public void MergeFirstChild(MergedNode parent, JsonSchema schema)
    {            
        parent.SetAdditionalProperties(BuildNode(parent.GetAdditionalProperties(), schema));
    }

    public void MergeSecondChild(MergedNode parent, JsonSchema schema)
    {
        parent.SetAdditionalItems(BuildNode(parent.GetAdditionalItems(), schema));
    }

    private SchemaNode CreateSchemaNode(MergedNode node)
    {
        SchemaNode result;
        if (schemaNodes.TryGetValue(node, out result))
        {
            return result;
        }
        result = SchemaNode.Combine(node.GetSchemas());
        // The result is registered before the children are converted, so a cycle in the merged
        // graph returns this same result.
        schemaNodes[node] = result;

        foreach (var property in node.GetProperties())
        {
            // A collection on the result is created at its first entry only if the result has none
            // yet, so a node without entries leaves it as Combine produced it.
            if (result.GetProperties() == null)
            {
                result.SetProperties(new Dictionary<string, SchemaNode>());
            }
            result.GetProperties()[property.Key] = CreateSchemaNode(property.Value);
        }

        foreach (var property in node.GetPatternProperties())
        {
            if (result.GetPatternProperties() == null)
            {
                result.SetPatternProperties(new Dictionary<string, SchemaNode>());
            }
            result.GetPatternProperties()[property.Key] = CreateSchemaNode(property.Value);
        }

        foreach (MergedNode item in node.GetItems())
        {
            if (result.GetItems() == null)
            {
                result.SetItems(new List<SchemaNode>());
            }
            result.GetItems().Add(CreateSchemaNode(item));
        }

        if (node.GetAdditionalProperties() != null)
        {
            result.SetAdditionalProperties(CreateSchemaNode(node.GetAdditionalProperties()));
        }
        if (node.GetAdditionalItems() != null)
        {
            result.SetAdditionalItems(CreateSchemaNode(node.GetAdditionalItems()));
        }
        return result;
    }
}
