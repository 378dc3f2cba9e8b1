using System;
using System.Globalization;

/// <summary>
/// Converts a <see cref="DateTime"/> to and from a JavaScript date constructor.
/// </summary>
internal sealed class JsonDateTimeConverter : JsonConverter
{
	/// <summary>
	/// Writes the value as a constructor token around one integer of milliseconds. Converting to
	/// UTC first keeps the number independent of the machine's time zone.
	/// </summary>
	public override void WriteJson(JsonWriter writer, object value, SerializerOptions options) 
	{
		long ticks;
		if ((value is DateTime)) {
			DateTime dateTime = (DateTime)value;
			// A DateTime of Unspecified kind is treated as local time by ToUniversalTime.
			ticks = DateTimeConversion.ToUnixMilliseconds(dateTime.ToUniversalTime());
		} else if ((value is DateTimeOffset)) {
			DateTimeOffset dateTimeOffset = (DateTimeOffset)value;
			ticks = DateTimeConversion.ToUnixMilliseconds(dateTimeOffset.ToUniversalTime().UtcDateTime);
		} else {
			// Only DateTime and DateTimeOffset are written. Any other value throws.
			throw new JsonSerializationException(ResourceStringLoader.ResolveString(2017550823));
		}
		writer.WriteStartConstructor(ResourceStringLoader.ResolveString(2017550793));
		writer.WriteValue(ticks);
		writer.WriteEndConstructor();
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, SerializerOptions options) 
	{
		// A JSON null becomes null only when the target type can hold it.
		if ((reader.TokenType == Newtonsoft.Json.JsonToken.Null)) {
			if ((!TypeHelper.AllowsNull(objectType))) {
				throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017549992), CultureInfo.InvariantCulture, objectType));
			}
			return null;
		}
		// The constructor name is compared ordinally, so a name that differs only in case is
		// rejected.
		if (((reader.TokenType != Newtonsoft.Json.JsonToken.StartConstructor) || !string.Equals(reader.Value.ToString(), ResourceStringLoader.ResolveString(2017550793), StringComparison.Ordinal))) {
			throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017550388), CultureInfo.InvariantCulture, reader.TokenType, reader.Value));
		}
		reader.Read();
		if ((reader.TokenType != Newtonsoft.Json.JsonToken.Integer)) {
			throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017550462), CultureInfo.InvariantCulture, reader.TokenType));
		}
		DateTime d = DateTimeConversion.FromUnixMilliseconds((long)reader.Value);
		reader.Read();
		if ((reader.TokenType != Newtonsoft.Json.JsonToken.EndConstructor)) {
			throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017550526), CultureInfo.InvariantCulture, reader.TokenType));
		}
		// Nullable targets are unwrapped so that DateTimeOffset? also yields a DateTimeOffset.
		Type t = (TypeHelper.IsNullableType(objectType)) ? Nullable.GetUnderlyingType(objectType) : objectType;
		if ((t == typeof(DateTimeOffset))) {
			return new DateTimeOffset(d);
		}
		return d;
	}
}
