// Stand-in for Json.NET's internal BSON token classes and binary writer, which 001_ExBrowser's
// BsonDataWriter builds and calls under other names (NuGet's Newtonsoft.Json keeps them internal).
// Only the members that file uses; the writer encodes the token tree as BSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal enum BsonBinaryType : byte { Binary = 0, Function = 1, BinaryOld = 2, UuidOld = 3, Uuid = 4, Md5 = 5, UserDefined = 128 }

internal sealed class BsonObjectNode : NodeBase
{
    internal readonly List<KeyValuePair<string, NodeBase>> Children = new List<KeyValuePair<string, NodeBase>>();

    public void Add(string name, NodeBase token)
    {
        Children.Add(new KeyValuePair<string, NodeBase>(name, token));
        token.SetParent(this);
    }

    public override BsonType BuildNode() { return BsonType.Object; }
}

internal sealed class BsonArrayNode : NodeBase
{
    internal readonly List<NodeBase> Children = new List<NodeBase>();

    public void Add(NodeBase token)
    {
        Children.Add(token);
        token.SetParent(this);
    }

    public override BsonType BuildNode() { return BsonType.Array; }
}

internal class BsonValueNode : NodeBase
{
    private readonly BsonType type;

    public BsonValueNode(object value, BsonType type)
    {
        Value = value;
        this.type = type;
    }

    public object Value { get; }

    public override BsonType BuildNode() { return type; }
}

internal sealed class BsonEmptyNode : NodeBase
{
    public static readonly BsonEmptyNode Null = new BsonEmptyNode(BsonType.Null);
    public static readonly BsonEmptyNode Undefined = new BsonEmptyNode(BsonType.Undefined);

    private readonly BsonType type;

    private BsonEmptyNode(BsonType type)
    {
        this.type = type;
    }

    public override BsonType BuildNode() { return type; }
}

internal sealed class BsonBooleanNode : BsonValueNode
{
    public static readonly BsonBooleanNode True = new BsonBooleanNode(true);
    public static readonly BsonBooleanNode False = new BsonBooleanNode(false);

    private BsonBooleanNode(bool value) : base(value, BsonType.Boolean)
    {
    }
}

internal sealed class BsonStringNode : BsonValueNode
{
    public BsonStringNode(string value, bool includeLength) : base(value, BsonType.String)
    {
        IncludeLength = includeLength;
    }

    public bool IncludeLength { get; }
}

internal sealed class BsonBinaryNode : BsonValueNode
{
    public BsonBinaryNode(byte[] value, BsonBinaryType binaryType) : base(value, BsonType.Binary)
    {
        BinaryType = binaryType;
    }

    public BsonBinaryType BinaryType { get; }
}

internal sealed class BsonRegexNode : NodeBase
{
    public BsonRegexNode(string pattern, string options)
    {
        Pattern = pattern;
        Options = options;
    }

    public string Pattern { get; }

    public string Options { get; }

    public override BsonType BuildNode() { return BsonType.Regex; }
}

/// <summary>Writes a BSON token tree to a binary writer.</summary>
internal sealed class BsonWriter
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private readonly BinaryWriter writer;
    private DateTimeKind dateTimeKindHandling = DateTimeKind.Utc;

    public BsonWriter(BinaryWriter writer)
    {
        this.writer = writer;
    }

    public DateTimeKind GetDateTimeKindHandling() { return dateTimeKindHandling; }

    public void SetDateTimeKindHandling(DateTimeKind kind) { dateTimeKindHandling = kind; }

    public void Flush() { writer.Flush(); }

    public void Close() { writer.Close(); }

    public void WriteToken(NodeBase token)
    {
        writer.Write(Encode(token));
    }

    private byte[] Encode(NodeBase token)
    {
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter output = new BinaryWriter(stream))
        {
            WriteValue(output, token);
            output.Flush();
            return stream.ToArray();
        }
    }

    private void WriteValue(BinaryWriter output, NodeBase token)
    {
        switch (token)
        {
            case BsonObjectNode objectNode:
                WriteDocument(output, objectNode.Children);
                break;
            case BsonArrayNode arrayNode:
                List<KeyValuePair<string, NodeBase>> elements = new List<KeyValuePair<string, NodeBase>>();
                for (int i = 0; i < arrayNode.Children.Count; i++)
                {
                    elements.Add(new KeyValuePair<string, NodeBase>(i.ToString(System.Globalization.CultureInfo.InvariantCulture), arrayNode.Children[i]));
                }
                WriteDocument(output, elements);
                break;
            case BsonRegexNode regex:
                WriteCString(output, regex.Pattern);
                WriteCString(output, regex.Options);
                break;
            case BsonStringNode text:
                byte[] bytes = Encoding.UTF8.GetBytes((string)text.Value);
                if (text.IncludeLength)
                {
                    output.Write(bytes.Length + 1);
                }
                output.Write(bytes);
                output.Write((byte)0);
                break;
            case BsonBinaryNode binary:
                byte[] data = (byte[])binary.Value;
                output.Write(data.Length);
                output.Write((byte)binary.BinaryType);
                output.Write(data);
                break;
            case BsonValueNode value:
                WriteScalar(output, value);
                break;
        }
    }

    private void WriteScalar(BinaryWriter output, BsonValueNode value)
    {
        switch (value.BuildNode())
        {
            case BsonType.Number: output.Write(Convert.ToDouble(value.Value, System.Globalization.CultureInfo.InvariantCulture)); break;
            case BsonType.Integer: output.Write(Convert.ToInt32(value.Value, System.Globalization.CultureInfo.InvariantCulture)); break;
            case BsonType.Long: output.Write(Convert.ToInt64(value.Value, System.Globalization.CultureInfo.InvariantCulture)); break;
            case BsonType.Boolean: output.Write((bool)value.Value); break;
            case BsonType.Oid: output.Write((byte[])value.Value); break;
            case BsonType.Date: output.Write(ToMilliseconds(value.Value)); break;
        }
    }

    private long ToMilliseconds(object value)
    {
        if (value is DateTimeOffset offset)
        {
            return (long)(offset.UtcDateTime - Epoch).TotalMilliseconds;
        }
        DateTime date = (DateTime)value;
        // Only Utc handling converts the date here. Any other setting, Local included, keeps the
        // date as given. Json.NET's BSON writer calls ToLocalTime first when the handling is
        // Local.
        if (dateTimeKindHandling == DateTimeKind.Utc)
        {
            date = date.ToUniversalTime();
        }
        return (long)(DateTime.SpecifyKind(date, DateTimeKind.Utc) - Epoch).TotalMilliseconds;
    }

    private void WriteDocument(BinaryWriter output, List<KeyValuePair<string, NodeBase>> elements)
    {
        using (MemoryStream body = new MemoryStream())
        using (BinaryWriter bodyWriter = new BinaryWriter(body))
        {
            foreach (KeyValuePair<string, NodeBase> element in elements)
            {
                bodyWriter.Write((byte)element.Value.BuildNode());
                WriteCString(bodyWriter, element.Key);
                WriteValue(bodyWriter, element.Value);
            }
            bodyWriter.Flush();
            output.Write((int)body.Length + 5);
            output.Write(body.ToArray());
            output.Write((byte)0);
        }
    }

    private static void WriteCString(BinaryWriter output, string text)
    {
        output.Write(Encoding.UTF8.GetBytes(text));
        output.Write((byte)0);
    }
}
