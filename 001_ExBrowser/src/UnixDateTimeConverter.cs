/*
 * Converts dates to and from whole seconds since 1970-01-01 UTC. Writing accepts DateTime or
 * DateTimeOffset and emits an integer. Reading accepts an integer or a numeric string and returns
 * a UTC DateTime, or a DateTimeOffset with zero offset when the target type asks for one. Negative
 * second counts are rejected in both directions.
 */
using System;
using System.Globalization;

// ReSharper disable once CheckNamespace
internal sealed class UnixDateTimeConverter : JsonConverter
{
    internal static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public override void WriteJson(JsonWriter writer, object value, SerializerOptions serializer)
    {
        long seconds;
        if (value is DateTime dt)
        {
            // ToUniversalTime treats an Unspecified kind as local. The cast drops fractional
            // seconds, so 1970-01-02T00:00:01.9Z writes 86401.
            var elapsedTime = dt.ToUniversalTime() - UnixEpoch;
            seconds = (long)elapsedTime.TotalSeconds;
        }
        else if (value is DateTimeOffset offset)
        {
            var elapsedTime = offset.ToUniversalTime() - (DateTimeOffset)UnixEpoch;
            seconds = (long)elapsedTime.TotalSeconds;
        }
        else
        {
            throw new JsonSerializationException("Expected date object value.");
        }

        if (seconds < 0)
        {
            throw new JsonSerializationException("Cannot convert date value that is before Epoch.");
        }

        writer.WriteValue(seconds);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, SerializerOptions serializer)
    {
        // Only nullable targets accept a JSON null. For a type such as DateTime?, the underlying
        // type is used below to choose the result type.
        var isNullable = TypeHelper.IsNullableType(objectType);

        if (reader.TokenType == Newtonsoft.Json.JsonToken.Null)
        {
            if (!isNullable)
            {
                throw JsonSerializationException.Create(reader, TextHelpers.FormatWith("Cannot convert null value to {0}.", CultureInfo.InvariantCulture, objectType));
            }

            return null;
        }

        long seconds;
        if (reader.TokenType == Newtonsoft.Json.JsonToken.Integer)
        {
            seconds = (long)reader.Value;
        }
        else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
        {
            // A string token must parse as a whole number, such as "86400"; otherwise an error
            // naming the target type is thrown.
            if (!long.TryParse((string)reader.Value, out seconds))
            {
                throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017552083), CultureInfo.InvariantCulture, objectType));
            }
        }
        else
        {
            throw JsonSerializationException.Create(reader, TextHelpers.FormatWith("Expected token date object but got {0}.", CultureInfo.InvariantCulture, reader.TokenType));
        }

        if (seconds >= 0)
        {
            var observer = UnixEpoch;
            // The result is UTC because the epoch is UTC, so 86400 gives 1970-01-02T00:00:00Z.
            // Values too large for DateTime make AddSeconds throw.
            var value = observer.AddSeconds(seconds);

            var nonNullableType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;
            if (nonNullableType == typeof(DateTimeOffset))
            {
                return new DateTimeOffset(value, TimeSpan.Zero);
            }

            return value;
        }

        throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017551720), CultureInfo.InvariantCulture, objectType));
    }
}
