// Stand-in for Json.NET's internal token-tree bases (a JSON value and a container of values),
// which 001_ExBrowser's JsonArrayNode and JsonPropertyNode extend under other names and whose
// internal members NuGet's Newtonsoft.Json does not let other assemblies override. Only the
// members those files use; a container's items live in the list its subclass hands in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

internal abstract class SchemaValue : IEnumerable<SchemaValue>, SourceContext
{
    private int lineNumber;
    private int linePosition;

    public static readonly IEqualityComparer<SchemaValue> EqualityComparer = new DeepComparer();

    public SchemaContainer Parent { get; internal set; }

    /// <summary>The value after this one in its parent, or null.</summary>
    public SchemaValue Next
    {
        get
        {
            if (Parent == null)
            {
                return null;
            }
            int index = Parent.IndexOfItem(this);
            return index >= 0 && index + 1 < Parent.Count ? Parent.GetItem(index + 1) : null;
        }
    }

    public virtual bool HasValues
    {
        get { return false; }
    }

    public virtual SchemaValue First
    {
        get { return null; }
    }

    public virtual SchemaValue Last
    {
        get { return null; }
    }

    /// <summary>The path from the root: property names joined by dots, array indexes in brackets.</summary>
    public string Path
    {
        get
        {
            string path = string.Empty;
            for (SchemaValue node = this; node.Parent != null; node = node.Parent)
            {
                if (node is JsonPropertyNode property)
                {
                    // Names go in as they are, so a name holding a dot or a space yields an
                    // ambiguous path, where Json.NET switches to the ['name'] form.
                    path = property.Name + (path.Length == 0 || path[0] == '[' ? path : "." + path);
                }
                else if (node.Parent is JsonArrayNode array)
                {
                    path = "[" + array.IndexOfItem(node) + "]" + (path.Length == 0 || path[0] == '[' ? path : "." + path);
                }
            }
            return path;
        }
    }

    internal void SetLineInfo(SourceContext lineInfo, ModeOptions settings)
    {
        if (lineInfo != null && lineInfo.HasLineInfo() && (settings == null || settings.GetSecondaryMode() == SecondaryMode.On))
        {
            lineNumber = lineInfo.GetLineNumber();
            linePosition = lineInfo.GetLinePosition();
        }
    }

    bool SourceContext.HasLineInfo()
    {
        return lineNumber > 0;
    }

    int SourceContext.GetLineNumber()
    {
        return lineNumber;
    }

    int SourceContext.GetLinePosition()
    {
        return linePosition;
    }

    public abstract ValueKind Type { get; }

    public virtual SchemaValue this[object key]
    {
        get { throw new InvalidOperationException("Cannot access child value on " + GetType().Name); }
        set { throw new InvalidOperationException("Cannot set child value on " + GetType().Name); }
    }

    public abstract void WriteTo(JsonWriter writer, params JsonConverterBase[] converters);

    public virtual Task WriteItemsAsync(JsonWriter writer, CancellationToken cancellationToken, params JsonConverterBase[] converters)
    {
        WriteTo(writer, converters);
        return Task.FromResult(0);
    }

    internal abstract bool DeepEquals(SchemaValue node);

    internal abstract SchemaValue DeepClone();

    internal abstract int ComputeHashCode();

    internal static SchemaValue FromObjectInternal(object o, SerializerOptions serializer)
    {
        if (o is SchemaValue token)
        {
            return token;
        }
        // Anything that is not already a node throws here, unlike Json.NET, whose counterpart
        // serializes any object into a new token.
        throw new NotSupportedException("Only values that are already JSON nodes convert here");
    }

    IEnumerator<SchemaValue> IEnumerable<SchemaValue>.GetEnumerator()
    {
        return ChildValues().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return ChildValues().GetEnumerator();
    }

    internal virtual IEnumerable<SchemaValue> ChildValues()
    {
        return Enumerable.Empty<SchemaValue>();
    }

    private sealed class DeepComparer : IEqualityComparer<SchemaValue>
    {
        public bool Equals(SchemaValue x, SchemaValue y)
        {
            return ReferenceEquals(x, y) || (x != null && y != null && x.DeepEquals(y));
        }

        public int GetHashCode(SchemaValue obj)
        {
            return obj == null ? 0 : obj.ComputeHashCode();
        }
    }
}

internal abstract class SchemaContainer : SchemaValue
{
    protected SchemaContainer()
    {
    }

    protected SchemaContainer(SchemaContainer other)
    {
        foreach (SchemaValue item in other.GetItemList())
        {
            AddContent(item);
        }
    }

    protected abstract IList<SchemaValue> GetItemList();

    public int Count
    {
        get { return GetItemList().Count; }
    }

    public override bool HasValues
    {
        get { return GetItemList().Count > 0; }
    }

    public override SchemaValue First
    {
        get { return GetItemList().Count > 0 ? GetItemList()[0] : null; }
    }

    public override SchemaValue Last
    {
        get { return GetItemList().Count > 0 ? GetItemList()[GetItemList().Count - 1] : null; }
    }

    /// <summary>Nothing here raises change events while items change, so nothing can re-enter.</summary>
    internal void CheckReentrancy()
    {
    }

    /// <summary>Reads this container's content, up to its end token, from a reader on its start token.</summary>
    internal void ReadTokenFrom(JsonReader reader, ModeOptions settings)
    {
        if (!reader.Read())
        {
            throw ReaderException.Create(reader, "Unexpected end of content while loading " + GetType().Name + ".");
        }
        SchemaContainer parent = this;
        while (true)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartArray:
                    parent = Add(parent, new JsonArrayNode(), reader, settings);
                    break;
                case JsonToken.StartObject:
                    parent = Add(parent, new JsonObjectNode(), reader, settings);
                    break;
                case JsonToken.StartConstructor:
                    parent = Add(parent, new JsonConstructorNode((string)reader.Value), reader, settings);
                    break;
                case JsonToken.PropertyName:
                    parent = Add(parent, new JsonPropertyNode((string)reader.Value), reader, settings);
                    break;
                case JsonToken.EndArray:
                case JsonToken.EndObject:
                case JsonToken.EndConstructor:
                    if (parent == this)
                    {
                        return;
                    }
                    parent = parent.Parent;
                    break;
                case JsonToken.Comment:
                    if (settings == null || settings.GetPrimaryMode() == PrimaryMode.On)
                    {
                        Add(parent, new JsonValueNode(reader.Value, ValueKind.Comment), reader, settings);
                    }
                    break;
                default:
                    Add(parent, new JsonValueNode(reader.Value, KindOf(reader.TokenType)), reader, settings);
                    break;
            }
            while (parent is JsonPropertyNode property && property.Value != null)
            {
                if (parent == this)
                {
                    return;
                }
                parent = parent.Parent;
            }
            if (!reader.Read())
            {
                throw ReaderException.Create(reader, "Unexpected end of content while loading " + GetType().Name + ".");
            }
        }
    }

    internal Task ReadTokenFromAsync(JsonReader reader, ModeOptions settings, CancellationToken cancellationToken)
    {
        // Cancellation is checked once before a synchronous read, where Json.NET reads token by
        // token through the reader's async calls.
        cancellationToken.ThrowIfCancellationRequested();
        ReadTokenFrom(reader, settings);
        return Task.FromResult(0);
    }

    private static SchemaContainer Add(SchemaContainer parent, SchemaValue item, JsonReader reader, ModeOptions settings)
    {
        item.SetLineInfo(reader as SourceContext, settings);
        parent.InsertItem(parent.Count, item, false);
        return item as SchemaContainer ?? parent;
    }

    private static ValueKind KindOf(JsonToken token)
    {
        switch (token)
        {
            case JsonToken.Integer: return ValueKind.Integer;
            case JsonToken.Float: return ValueKind.Float;
            case JsonToken.String: return ValueKind.String;
            case JsonToken.Boolean: return ValueKind.Boolean;
            case JsonToken.Null: return ValueKind.Null;
            case JsonToken.Undefined: return ValueKind.Undefined;
            case JsonToken.Date: return ValueKind.Date;
            case JsonToken.Raw: return ValueKind.Raw;
            case JsonToken.Bytes: return ValueKind.Bytes;
            default: return ValueKind.None;
        }
    }

    public IEnumerable<SchemaValue> Children()
    {
        return GetItemList();
    }

    internal override IEnumerable<SchemaValue> ChildValues()
    {
        return GetItemList();
    }

    internal virtual SchemaValue GetItem(int index)
    {
        return GetItemList()[index];
    }

    internal virtual void SetItem(int index, SchemaValue item)
    {
        IList<SchemaValue> list = GetItemList();
        SchemaValue adopted = Adopt(item);
        list[index].Parent = null;
        list[index] = adopted;
    }

    internal virtual void InsertItem(int index, SchemaValue item, bool skipParentCheck)
    {
        // The skip flag is ignored and the item's kind is never checked, so an object here takes
        // any node and repeated property names; Json.NET's object accepts only properties and
        // throws on a duplicate name.
        GetItemList().Insert(index, Adopt(item));
    }

    internal virtual bool RemoveItem(SchemaValue item)
    {
        int index = IndexOfItem(item);
        if (index < 0)
        {
            return false;
        }
        RemoveItemAt(index);
        return true;
    }

    internal virtual void RemoveItemAt(int index)
    {
        IList<SchemaValue> list = GetItemList();
        list[index].Parent = null;
        list.RemoveAt(index);
    }

    internal virtual int IndexOfItem(SchemaValue item)
    {
        return GetItemList().IndexOf(item);
    }

    internal virtual bool ContainsItem(SchemaValue item)
    {
        return IndexOfItem(item) >= 0;
    }

    internal virtual void ClearItems()
    {
        foreach (SchemaValue item in GetItemList())
        {
            item.Parent = null;
        }
        GetItemList().Clear();
    }

    internal void CopyItemsTo(SchemaValue[] array, int arrayIndex)
    {
        GetItemList().CopyTo(array, arrayIndex);
    }

    internal abstract void PopulateFrom(object content, MergeSettings settings);

    internal bool ContentsEqual(SchemaContainer other)
    {
        return GetItemList().SequenceEqual(other.GetItemList(), EqualityComparer);
    }

    internal int ContentsHashCode()
    {
        int hash = 0;
        foreach (SchemaValue item in GetItemList())
        {
            hash ^= item.ComputeHashCode();
        }
        return hash;
    }

    /// <summary>Adds a value, or each value of an enumerable that is not a string or a JSON node.</summary>
    internal void AddContent(object content)
    {
        if (IsMultiContent(content))
        {
            foreach (object item in (IEnumerable)content)
            {
                AddContent(item);
            }
            return;
        }
        InsertItem(GetItemList().Count, CreateFromContent(content), false);
    }

    internal bool IsMultiContent(object content)
    {
        return content is IEnumerable && !(content is string) && !(content is SchemaValue) && !(content is byte[]);
    }

    internal static SchemaValue CreateFromContent(object content)
    {
        // Content that is not a node throws in this stub, while Json.NET wraps such content, a
        // number or string for instance, in a new primitive value.
        return content as SchemaValue ?? throw new ArgumentException("Only JSON nodes can be added: " + content);
    }

    internal static bool IsValueUnchanged(SchemaValue current, SchemaValue replacement)
    {
        // Only the same instance counts as unchanged here; Json.NET also treats a primitive value
        // equal to the current one as unchanged.
        return ReferenceEquals(current, replacement);
    }

    internal static void MergeEnumerableContent(SchemaContainer target, IEnumerable content, MergeSettings settings)
    {
        foreach (object item in content)
        {
            target.AddContent(item is SchemaValue token ? token.DeepClone() : item);
        }
    }

    private SchemaValue Adopt(SchemaValue item)
    {
        if (item == null)
        {
            throw new ArgumentNullException(nameof(item));
        }
        if (item.Parent != null)
        {
            item = item.DeepClone();
        }
        item.Parent = this;
        return item;
    }
}

internal sealed class MergeSettings
{
}

/// <summary>A JSON object: named properties in order.</summary>
internal sealed class JsonObjectNode : SchemaContainer
{
    private readonly List<SchemaValue> properties = new List<SchemaValue>();

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    public event System.ComponentModel.PropertyChangingEventHandler PropertyChanging;

    public override ValueKind Type
    {
        get { return ValueKind.Object; }
    }

    public override SchemaValue this[object key]
    {
        get
        {
            foreach (JsonPropertyNode property in properties)
            {
                if (property.Name == (string)key)
                {
                    return property.Value;
                }
            }
            return null;
        }
        set
        {
            foreach (JsonPropertyNode property in properties)
            {
                if (property.Name == (string)key)
                {
                    property.Value = value;
                    return;
                }
            }
            InsertItem(properties.Count, new JsonPropertyNode((string)key, value), false);
        }
    }

    protected override IList<SchemaValue> GetItemList()
    {
        return properties;
    }

    internal void OnPropertyChanging(JsonPropertyNode property)
    {
        PropertyChanging?.Invoke(this, new System.ComponentModel.PropertyChangingEventArgs(property.Name));
    }

    internal void OnPropertyChanged(JsonPropertyNode property)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property.Name));
    }

    internal override void PopulateFrom(object content, MergeSettings settings)
    {
        MergeEnumerableContent(this, (IEnumerable)content, settings);
    }

    public override void WriteTo(JsonWriter writer, params JsonConverterBase[] converters)
    {
        writer.WriteStartObject();
        foreach (SchemaValue property in properties)
        {
            property.WriteTo(writer, converters);
        }
        writer.WriteEndObject();
    }

    internal override bool DeepEquals(SchemaValue node)
    {
        // Properties compare in order here, so two objects with the same properties in another
        // order are unequal, whereas Json.NET matches an object's properties by name whatever
        // their order.
        return node is JsonObjectNode other && ContentsEqual(other);
    }

    internal override SchemaValue DeepClone()
    {
        JsonObjectNode clone = new JsonObjectNode();
        foreach (SchemaValue property in properties)
        {
            clone.AddContent(property.DeepClone());
        }
        return clone;
    }

    internal override int ComputeHashCode()
    {
        return ContentsHashCode();
    }
}

/// <summary>A JSON constructor call, new Name(arguments).</summary>
internal sealed class JsonConstructorNode : SchemaContainer
{
    private readonly List<SchemaValue> arguments = new List<SchemaValue>();

    public JsonConstructorNode(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public override ValueKind Type
    {
        get { return ValueKind.Constructor; }
    }

    protected override IList<SchemaValue> GetItemList()
    {
        return arguments;
    }

    internal override void PopulateFrom(object content, MergeSettings settings)
    {
        MergeEnumerableContent(this, (IEnumerable)content, settings);
    }

    public override void WriteTo(JsonWriter writer, params JsonConverterBase[] converters)
    {
        writer.WriteStartConstructor(Name);
        foreach (SchemaValue argument in arguments)
        {
            argument.WriteTo(writer, converters);
        }
        writer.WriteEndConstructor();
    }

    internal override bool DeepEquals(SchemaValue node)
    {
        return node is JsonConstructorNode other && other.Name == Name && ContentsEqual(other);
    }

    internal override SchemaValue DeepClone()
    {
        JsonConstructorNode clone = new JsonConstructorNode(Name);
        foreach (SchemaValue argument in arguments)
        {
            clone.AddContent(argument.DeepClone());
        }
        return clone;
    }

    internal override int ComputeHashCode()
    {
        return Name.GetHashCode() ^ ContentsHashCode();
    }
}

/// <summary>A JSON primitive: a string, number, boolean, date, null and the like.</summary>
internal sealed class JsonValueNode : SchemaValue, IComparable<JsonValueNode>
{
    private readonly ValueKind type;

    public JsonValueNode(object value, ValueKind type)
    {
        Value = value;
        this.type = type;
    }

    public static JsonValueNode CreateNull()
    {
        return new JsonValueNode(null, ValueKind.Null);
    }

    public object Value { get; }

    public override ValueKind Type
    {
        get { return type; }
    }

    public override void WriteTo(JsonWriter writer, params JsonConverterBase[] converters)
    {
        if (type == ValueKind.Null)
        {
            writer.WriteNull();
        }
        else
        {
            writer.WriteValue(Value);
        }
    }

    /// <summary>Numbers compare as numbers, everything else by its invariant text.</summary>
    public int CompareTo(JsonValueNode other)
    {
        if (other == null)
        {
            return 1;
        }
        if ((Value is IConvertible) && (other.Value is IConvertible) && IsNumber(type) && IsNumber(other.type))
        {
            return Convert.ToDecimal(Value, System.Globalization.CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(other.Value, System.Globalization.CultureInfo.InvariantCulture));
        }
        return string.CompareOrdinal(Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture), Convert.ToString(other.Value, System.Globalization.CultureInfo.InvariantCulture));
    }

    internal override bool DeepEquals(SchemaValue node)
    {
        JsonValueNode other = node as JsonValueNode;
        // Equals on the raw values makes an int and a long of the same number unequal here, where
        // Json.NET compares the numbers themselves.
        return other != null && type == other.type && Equals(Value, other.Value);
    }

    internal override SchemaValue DeepClone()
    {
        return new JsonValueNode(Value, type);
    }

    internal override int ComputeHashCode()
    {
        return type.GetHashCode() ^ (Value == null ? 0 : Value.GetHashCode());
    }

    private static bool IsNumber(ValueKind kind)
    {
        return kind == ValueKind.Integer || kind == ValueKind.Float;
    }
}
