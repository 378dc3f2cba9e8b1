/*
 * Models one named JSON property whose content is a single value node, kept in the nested
 * SingleValueList so the inherited ItemGroup list logic sees zero or one items. Every write path
 * goes through the Value setter or the overridden InsertItem and SetItem. These keep the single
 * slot, turn null into a null value node and notify the owning JsonObjectNode around a
 * replacement. Removing or clearing always throws, so a property that has a value is never
 * emptied. Reading takes a property-name token and then its value; writing emits the name and then
 * the value or a JSON null, either synchronously or asynchronously.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

internal sealed class JsonPropertyNode : ItemGroup
{
    private readonly string _name;
    /// <summary>
    /// Backing list returned by GetItemList; its item field is what Value reads directly.
    /// </summary>
    private readonly SingleValueList _content = new SingleValueList();

    /// <summary>
    /// Copy constructor used by DeepClone; the name is copied here and other is passed on to the
    /// base copy constructor.
    /// </summary>
    public JsonPropertyNode(JsonPropertyNode other) : base(other)
    {
        _name = other.Name;
    }

    /// <summary>
    /// Creates a property with no value yet, as Read and ReadAsync do before the reader fills it; a
    /// null name is rejected.
    /// </summary>
    internal JsonPropertyNode(string name)
    {
        ArgumentGuard.ThrowIfNull(name, ResourceStringLoader.ResolveString(2017471809));
        _name = name;
    }

    /// <summary>
    /// The params array is forwarded as one object, so the (string, object) constructor decides
    /// whether it becomes an array node.
    /// </summary>
    public JsonPropertyNode(string name, params object[] content) : this(name, (object)content)
    {
    }

    public JsonPropertyNode(string name, object content)
    {
        ArgumentGuard.ThrowIfNull(name, ResourceStringLoader.ResolveString(2017471809));
        _name = name;
        // Content that IsMultiContent accepts is wrapped in a JsonArrayNode; anything else is
        // converted by CreateFromContent. In both cases the result is stored through the Value
        // setter.
        Value = IsMultiContent(content) ? new JsonArrayNode(content) : ItemGroup.CreateFromContent(content);
    }

    public override Task WriteItemsAsync(JsonWriter writer, CancellationToken cancellationToken, params JsonConverterBase[] converters)
    {
        // If the name write has already completed successfully, the value write is returned
        // directly and no async state machine is allocated. Otherwise ExecuteAsync awaits the name
        // before writing the value, which keeps the name-then-value order.
        Task nameTask = writer.WritePropertyNameAsync(_name, cancellationToken);
        if (TaskExtensions.IsSuccessful(nameTask))
        {
            return WriteValueAsync(writer, cancellationToken, converters);
        }
        return ExecuteAsync(nameTask, writer, cancellationToken, converters);
    }

    private async Task ExecuteAsync(Task nameTask, JsonWriter writer, CancellationToken cancellationToken, JsonConverterBase[] converters)
    {
        await nameTask.ConfigureAwait(false);
        await WriteValueAsync(writer, cancellationToken, converters).ConfigureAwait(false);
    }

    /// <summary>
    /// A missing value is written as JSON null, so a value always follows the property name in the
    /// output.
    /// </summary>
    private Task WriteValueAsync(JsonWriter writer, CancellationToken cancellationToken, JsonConverterBase[] converters)
    {
        SchemaValue value = Value;
        if (value == null)
        {
            return writer.WriteNullAsync(cancellationToken);
        }
        return value.WriteItemsAsync(writer, cancellationToken, converters);
    }

    public static Task<JsonPropertyNode> ReadAsync(JsonReader reader, CancellationToken cancellationToken)
    {
        return ReadAsync(reader, null, cancellationToken);
    }

    public static async Task<JsonPropertyNode> ReadAsync(JsonReader reader, ModeOptions settings, CancellationToken cancellationToken)
    {
        // MoveToContent skips comments, and the token it stops on must be a property name. A reader
        // that has not started is first moved onto its first token.
        if (reader.TokenType == Newtonsoft.Json.JsonToken.None)
        {
            if (!await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
                throw ReaderException.Create(reader, ResourceStringLoader.ResolveString(2017529328));
            }
        }

        await reader.MoveToContentAsync(cancellationToken).ConfigureAwait(false);

        if (reader.TokenType != Newtonsoft.Json.JsonToken.PropertyName)
        {
            throw ReaderException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017529311), CultureInfo.InvariantCulture, reader.TokenType));
        }

        // reader.Value holds the property name at this point because the token type was checked
        // just above.
        JsonPropertyNode property = new JsonPropertyNode((string)reader.Value);
        property.SetLineInfo(reader as SourceContext, settings);
        await property.ReadTokenFromAsync(reader, settings, cancellationToken).ConfigureAwait(false);
        return property;
    }

    protected override IList<SchemaValue> GetItemList()
    {
        return _content;
    }

    public string Name
    {
        [DebuggerStepThrough]
        get { return _name; }
    }

    public SchemaValue Value
    {
        [DebuggerStepThrough]
        get { return _content.item; }
        set
        {
            CheckReentrancy();
            // A null assignment stores a null value node instead of emptying the slot, so Value is
            // non-null after any set.
            SchemaValue newValue = value ?? JsonValueNode.CreateNull();
            // An empty slot is filled through InsertItem; an occupied slot is replaced through
            // SetItem, which also raises the parent notifications.
            if (_content.item == null)
            {
                InsertItem(0, newValue, false);
                return;
            }
            SetItem(0, newValue);
        }
    }

    internal override SchemaValue GetItem(int index)
    {
        // Only index 0 exists; any other index throws, and index 0 returns null while the slot is
        // empty.
        if (index != 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        return Value;
    }

    internal override void SetItem(int index, SchemaValue item)
    {
        if (index != 0)
        {
            throw new ArgumentOutOfRangeException();
        }
        // Assigning an equal value returns early, so the parent receives no change notifications.
        if (ItemGroup.IsValueUnchanged(Value, item))
        {
            return;
        }
        ((JsonObjectNode)Parent)?.OnPropertyChanging(this);
        // OnPropertyChanging is called before the replacement and OnPropertyChanged after it; with
        // no parent, both calls are skipped.
        base.SetItem(0, item);
        ((JsonObjectNode)Parent)?.OnPropertyChanged(this);
    }

    internal override bool RemoveItem(SchemaValue item)
    {
        // Removing the value is refused with an exception; RemoveItemAt and ClearItems refuse in
        // the same way.
        throw new FormattedException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017528957), CultureInfo.InvariantCulture, typeof(JsonPropertyNode)));
    }

    internal override void RemoveItemAt(int index)
    {
        throw new FormattedException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017528957), CultureInfo.InvariantCulture, typeof(JsonPropertyNode)));
    }

    internal override int IndexOfItem(SchemaValue item)
    {
        return _content.IndexOf(item);
    }

    internal override void InsertItem(int index, SchemaValue item, bool skipParentCheck)
    {
        // Comment nodes are silently dropped, so they never occupy the value slot.
        if (item != null && item.Type == NodeType.Comment)
        {
            return;
        }
        // Inserting into an occupied slot throws, and replacement must go through SetItem. The
        // index argument is ignored and the item always lands at 0.
        if (Value != null)
        {
            throw new FormattedException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017528904), CultureInfo.InvariantCulture, typeof(JsonPropertyNode)));
        }
        base.InsertItem(0, item, false);
    }

    internal override bool ContainsItem(SchemaValue item)
    {
        return Value == item;
    }

    internal override void PopulateFrom(object content, MergeSettings settings)
    {
        // Merging copies the other property's value only when that value is present and is not a
        // JSON null, so a null never overwrites existing content. Content that is not a property
        // is ignored.
        SchemaValue value = (content as JsonPropertyNode)?.Value;
        if (value != null && value.Type != NodeType.Null)
        {
            Value = value;
        }
    }

    internal override void ClearItems()
    {
        throw new FormattedException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017528957), CultureInfo.InvariantCulture, typeof(JsonPropertyNode)));
    }

    internal override bool DeepEquals(SchemaValue node)
    {
        JsonPropertyNode other = node as JsonPropertyNode;
        // Nodes are equal when the other is a property with the same name, compared ordinally and
        // case-sensitively, and with equal contents.
        return other != null && _name == other.Name && ContentsEqual(other);
    }

    internal override SchemaValue DeepClone()
    {
        return new JsonPropertyNode(this);
    }

    public override NodeType Type
    {
        [DebuggerStepThrough]
        get { return NodeType.Property; }
    }

    public override void WriteTo(JsonWriter writer, params JsonConverterBase[] converters)
    {
        writer.WritePropertyName(_name);
        SchemaValue value = Value;
        if (value != null)
        {
            value.WriteTo(writer, converters);
            return;
        }
        writer.WriteNull();
    }

    internal override int ComputeHashCode()
    {
        // The name hash is XORed with the value hash; an absent value contributes 0, so an empty
        // property hashes as its name alone.
        return _name.GetHashCode() ^ (Value?.ComputeHashCode() ?? 0);
    }

    public static JsonPropertyNode Read(JsonReader reader)
    {
        return Read(reader, null);
    }

    public static JsonPropertyNode Read(JsonReader reader, ModeOptions settings)
    {
        if (reader.TokenType == Newtonsoft.Json.JsonToken.None && !reader.Read())
        {
            throw ReaderException.Create(reader, ResourceStringLoader.ResolveString(2017529328));
        }

        reader.MoveToContent();

        // Same rules as ReadAsync: after comments are skipped, the current token must be a
        // property name, or a ReaderException naming the token type is thrown.
        if (reader.TokenType != Newtonsoft.Json.JsonToken.PropertyName)
        {
            throw ReaderException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017529311), CultureInfo.InvariantCulture, reader.TokenType));
        }

        JsonPropertyNode property = new JsonPropertyNode((string)reader.Value);
        property.SetLineInfo(reader as SourceContext, settings);
        property.ReadTokenFrom(reader, settings);
        return property;
    }

    /// <summary>
    /// Minimal IList that holds zero or one value. Count is 0 or 1, indexes other than 0 read as
    /// null, writes to them are ignored, and Add replaces the value instead of appending.
    /// </summary>
    private sealed class SingleValueList : IList<SchemaValue>
    {
        internal SchemaValue item;

        public IEnumerator<SchemaValue> GetEnumerator()
        {
            if (item != null)
            {
                yield return item;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(SchemaValue value)
        {
            item = value;
        }

        public void Clear()
        {
            item = null;
        }

        public bool Contains(SchemaValue value)
        {
            return item == value;
        }

        public void CopyTo(SchemaValue[] array, int arrayIndex)
        {
            // Copies nothing when the list is empty; otherwise writes one element at arrayIndex.
            if (item != null)
            {
                array[arrayIndex] = item;
            }
        }

        public bool Remove(SchemaValue value)
        {
            if (item == value)
            {
                item = null;
                return true;
            }
            return false;
        }

        public int Count
        {
            get { return item == null ? 0 : 1; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(SchemaValue value)
        {
            return item == value ? 0 : -1;
        }

        public void Insert(int index, SchemaValue value)
        {
            if (index == 0)
            {
                item = value;
            }
        }

        public void RemoveAt(int index)
        {
            if (index == 0)
            {
                item = null;
            }
        }

        public SchemaValue this[int index]
        {
            get { return index == 0 ? item : null; }
            set
            {
                if (index == 0)
                {
                    item = value;
                }
            }
        }
    }
}
