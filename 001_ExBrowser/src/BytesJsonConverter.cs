/*
 * Converts ObjectIdValue to and from JSON. Writing uses the BSON object-id form when the writer is
 * a BsonDataWriter and a plain value otherwise. Reading accepts only a bytes token and wraps its
 * byte array.
 */
using System;
using System.Globalization;

internal sealed class BytesJsonConverter : JsonConverterBase
{
    public override void WriteJson(JsonWriter writer, object value, SerializerOptions options)
    {
        // The direct cast throws InvalidCastException for other types; CanConvert limits this
        // converter to ObjectIdValue.
        ObjectIdValue objectId = (ObjectIdValue)value;
        BsonDataWriter bsonWriter = writer as BsonDataWriter;
        if (bsonWriter != null)
        {
            bsonWriter.WriteObjectId(objectId.GetValue());
            return;
        }
        writer.WriteValue(objectId.GetValue());
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, SerializerOptions options)
    {
        // Any other token type throws, and the message names the token type found.
        if (reader.TokenType != Newtonsoft.Json.JsonToken.Bytes)
        {
            throw new JsonSerializationException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017549741), CultureInfo.InvariantCulture, reader.TokenType));
        }
        return new ObjectIdValue((byte[])reader.Value);
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(ObjectIdValue);
    }
}
