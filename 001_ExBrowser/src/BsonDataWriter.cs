/*
 * Builds a BSON document in memory as a tree of nodes while JSON writer calls arrive, then hands
 * the finished tree to the wrapped BsonWriter once the outermost container closes. Each WriteStart
 * call adds a container node and makes it the current parent. Each value call first lets the base
 * JsonWriter check and advance its state, then wraps the value in a node and attaches it to that
 * parent. Objects take the pending name set by WritePropertyName, and WriteEnd steps back to the
 * enclosing parent. Comments, constructors and raw JSON have no place in this tree and throw.
 */
using System;
using System.Globalization;
using System.IO;
using System.Numerics;

// ReSharper disable once CheckNamespace
internal sealed class BsonDataWriter : JsonWriter
{
    /// <summary>
    /// Serializes the finished node tree to the binary output and holds the DateTimeKind setting
    /// exposed below.
    /// </summary>
    private readonly BsonWriter _writer;
    /// <summary>
    /// Outermost container. It is set by AddToken when there is no parent and written out when Top
    /// returns to zero.
    /// </summary>
    private NodeBase _root;
    /// <summary>
    /// Container that the next token is attached to; null before the first container starts.
    /// </summary>
    private NodeBase _parent;
    /// <summary>
    /// Name from the last WritePropertyName, used and then cleared by the next token added to an
    /// object.
    /// </summary>
    private string _propertyName;

    /// <summary>
    /// Wraps the stream in a BinaryWriter; a null stream throws before anything is created.
    /// </summary>
    public BsonDataWriter(Stream stream)
    {
        ArgumentGuard.ThrowIfNull(stream, ResourceStringLoader.ResolveString(2017548585));
        _writer = new BsonWriter(new BinaryWriter(stream));
    }

    public BsonDataWriter(BinaryWriter writer)
    {
        ArgumentGuard.ThrowIfNull(writer, ResourceStringLoader.ResolveString(2017548383));
        _writer = new BsonWriter(writer);
    }

    /// <summary>
    /// Both DateTimeKind accessors pass straight through to the BsonWriter, which uses the setting
    /// when it writes dates.
    /// </summary>
    public DateTimeKind GetDateTimeKindHandling()
    {
        return _writer.GetDateTimeKindHandling();
    }

    public void SetDateTimeKindHandling(DateTimeKind kind)
    {
        _writer.SetDateTimeKindHandling(kind);
    }

    public override void Flush()
    {
        _writer.Flush();
    }

    protected override void WriteEnd(Newtonsoft.Json.JsonToken token)
    {
        // The base call updates the writer's nesting state, so Top already reflects the closed
        // container when it is checked below.
        base.WriteEnd(token);
        RemoveParent();

        // Top of zero means the root container has just closed. Only then is the whole tree
        // written, so nothing reaches the output while the document is still open.
        if (Top == 0)
        {
            _writer.WriteToken(_root);
        }
    }

    public override void WriteComment(string text)
    {
        throw ResourceException.Create(this, ResourceStringLoader.ResolveString(2017548364), null);
    }

    public override void WriteStartConstructor(string name)
    {
        throw ResourceException.Create(this, ResourceStringLoader.ResolveString(2017548437), null);
    }

    public override void WriteRaw(string json)
    {
        throw ResourceException.Create(this, ResourceStringLoader.ResolveString(2017548514), null);
    }

    public override void WriteRawValue(string json)
    {
        throw ResourceException.Create(this, ResourceStringLoader.ResolveString(2017548514), null);
    }

    public override void WriteStartArray()
    {
        base.WriteStartArray();
        // The base state is advanced before the node is attached, so a start in an invalid
        // position throws before the tree changes.
        AddParent(new BsonArrayNode());
    }

    public override void WriteStartObject()
    {
        base.WriteStartObject();
        AddParent(new BsonObjectNode());
    }

    public override void WritePropertyName(string name)
    {
        base.WritePropertyName(name);
        // Only stored here; AddToken pairs the name with the next token.
        _propertyName = name;
    }

    public override void Close()
    {
        base.Close();

        // The BsonWriter is closed only when CloseOutput is set, which leaves the caller's stream
        // open otherwise.
        if (CloseOutput)
        {
            _writer?.Close();
        }
    }

    private void AddParent(NodeBase container)
    {
        // The container is attached to the current parent first and then made the new parent, so
        // nested containers are linked into the tree before they receive children.
        AddToken(container);
        _parent = container;
    }

    private void RemoveParent()
    {
        // Steps up one level through the node's own parent link.
        _parent = _parent.GetParent();
    }

    private void AddValue(object value, BsonType type)
    {
        AddToken(new BsonValueNode(value, type));
    }

    /// <summary>
    /// Attaches a token to the current parent: an object pairs it with the pending property name,
    /// and any other parent is treated as an array. With no parent, the token becomes the root and
    /// must be an object or an array. For example, a bare WriteValue(5) at the start throws, while
    /// WriteStartObject sets both _parent and _root.
    /// </summary>
    internal void AddToken(NodeBase token)
    {
        if (_parent != null)
        {
            BsonObjectNode objectNode = _parent as BsonObjectNode;
            if (objectNode != null)
            {
                objectNode.Add(_propertyName, token);
                // Cleared so a following value cannot reuse the same name.
                _propertyName = null;
                return;
            }

            ((BsonArrayNode)_parent).Add(token);
            return;
        }

        if (token.BuildNode() != BsonType.Object && token.BuildNode() != BsonType.Array)
        {
            throw ResourceException.Create(this, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017548487), CultureInfo.InvariantCulture, token.BuildNode()), null);
        }

        _parent = token;
        _root = token;
    }

    public override void WriteValue(object value)
    {
        // BigInteger has no BSON type here, so it is stored as binary holding its ToByteArray
        // bytes. The state is set to Integer directly because the base overload is bypassed.
        if (value is BigInteger i)
        {
            SetWriteState(Newtonsoft.Json.JsonToken.Integer, null);
            AddToken(new BsonBinaryNode(i.ToByteArray(), BsonBinaryType.Binary));
            return;
        }

        base.WriteValue(value);
    }

    public override void WriteNull()
    {
        base.WriteNull();
        AddToken(BsonEmptyNode.Null);
    }

    public override void WriteUndefined()
    {
        base.WriteUndefined();
        AddToken(BsonEmptyNode.Undefined);
    }

    public override void WriteValue(string value)
    {
        base.WriteValue(value);
        AddToken(value == null ? BsonEmptyNode.Null : new BsonStringNode(value, true));
    }

    public override void WriteValue(int value)
    {
        base.WriteValue(value);
        AddValue(value, BsonType.Integer);
    }

    [CLSCompliant(false)]
    public override void WriteValue(uint value)
    {
        // BSON Integer is a signed 32-bit value, so a value such as 3000000000 is rejected instead
        // of being stored.
        if (value > int.MaxValue)
        {
            throw ResourceException.Create(this, ResourceStringLoader.ResolveString(2017550095), null);
        }

        base.WriteValue(value);
        AddValue(value, BsonType.Integer);
    }

    public override void WriteValue(long value)
    {
        base.WriteValue(value);
        AddValue(value, BsonType.Long);
    }

    [CLSCompliant(false)]
    public override void WriteValue(ulong value)
    {
        // The same limit applies to Long: any value above long.MaxValue throws.
        if (value > long.MaxValue)
        {
            throw ResourceException.Create(this, ResourceStringLoader.ResolveString(2017550226), null);
        }

        base.WriteValue(value);
        AddValue(value, BsonType.Long);
    }

    public override void WriteValue(float value)
    {
        base.WriteValue(value);
        AddValue(value, BsonType.Number);
    }

    public override void WriteValue(double value)
    {
        base.WriteValue(value);
        AddValue(value, BsonType.Number);
    }

    public override void WriteValue(bool value)
    {
        base.WriteValue(value);
        AddToken(value ? BsonBooleanNode.True : BsonBooleanNode.False);
    }

    public override void WriteValue(short value)
    {
        base.WriteValue(value);
        AddValue(value, BsonType.Integer);
    }

    [CLSCompliant(false)]
    public override void WriteValue(ushort value)
    {
        base.WriteValue(value);
        AddValue(value, BsonType.Integer);
    }

    public override void WriteValue(char value)
    {
        base.WriteValue(value);
        string text = value.ToString(CultureInfo.InvariantCulture);
        AddToken(new BsonStringNode(text, true));
    }

    public override void WriteValue(byte value)
    {
        base.WriteValue(value);
        AddValue(value, BsonType.Integer);
    }

    [CLSCompliant(false)]
    public override void WriteValue(sbyte value)
    {
        base.WriteValue(value);
        AddValue(value, BsonType.Integer);
    }

    public override void WriteValue(decimal value)
    {
        base.WriteValue(value);
        AddValue(value, BsonType.Number);
    }

    public override void WriteValue(DateTime value)
    {
        base.WriteValue(value);
        // The kind is converted according to DateTimeZoneHandling before the value is stored,
        // after the base call has validated it.
        value = DateTimeConversion.ConvertKind(value, DateTimeZoneHandling);
        AddValue(value, BsonType.Date);
    }

    public override void WriteValue(DateTimeOffset value)
    {
        base.WriteValue(value);
        AddValue(value, BsonType.Date);
    }

    public override void WriteValue(byte[] value)
    {
        // A null array becomes a BSON null through WriteNull, which also updates the writer state.
        if (value == null)
        {
            WriteNull();
            return;
        }

        base.WriteValue(value);
        AddToken(new BsonBinaryNode(value, BsonBinaryType.Binary));
    }

    public override void WriteValue(Guid value)
    {
        base.WriteValue(value);
        // Stored as a binary node with the Uuid subtype, in the byte order returned by
        // Guid.ToByteArray.
        AddToken(new BsonBinaryNode(value.ToByteArray(), BsonBinaryType.Uuid));
    }

    public override void WriteValue(TimeSpan value)
    {
        base.WriteValue(value);
        // TimeSpan is stored as its default string form, such as 01:30:00.
        AddToken(new BsonStringNode(value.ToString(), true));
    }

    public override void WriteValue(Uri value)
    {
        if (value == null)
        {
            WriteNull();
            return;
        }

        base.WriteValue(value);
        AddToken(new BsonStringNode(value.ToString(), true));
    }

    public void WriteObjectId(byte[] value)
    {
        ArgumentGuard.ThrowIfNull(value, ResourceStringLoader.ResolveString(2017484220));

        // An ObjectId must be exactly 12 bytes; any other length throws before the writer state
        // changes.
        if (value.Length != 12)
        {
            throw ResourceException.Create(this, ResourceStringLoader.ResolveString(2017549877), null);
        }

        // No JSON token fits an ObjectId, so the state is advanced as Undefined to record that a
        // value was written.
        SetWriteState(Newtonsoft.Json.JsonToken.Undefined, null);
        AddValue(value, BsonType.Oid);
    }

    public void WriteRegex(string pattern, string options)
    {
        // Only the pattern is checked; options may be null.
        ArgumentGuard.ThrowIfNull(pattern, ResourceStringLoader.ResolveString(2017549849));

        SetWriteState(Newtonsoft.Json.JsonToken.Undefined, null);
        AddToken(new BsonRegexNode(pattern, options));
    }
}
