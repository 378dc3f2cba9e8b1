/*
 * JSON converter for System.Version. It writes a version as its ToString text, or null, and reads
 * it back from a string token or a null token.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

internal sealed class VersionConverter : JsonConverterBase {
	public VersionConverter() {
	}

	public override void WriteJson(JsonWriter writer, object value, SerializerOptions serializer) {
		if (value == null) {
			writer.WriteNull();
			return;
		}
		if (value is Version) {
			writer.WriteValue(value.ToString());
			return;
		}
		// Any other non-null value is rejected with an exception rather than written.
		throw new JsonSerializationException(ResourceStringLoader.ResolveString(2017551751));
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, SerializerOptions serializer) {
		if (reader.TokenType == JsonToken.Null) {
			return null;
		}
		object version;
		if (reader.TokenType == JsonToken.String) {
			try {
				// Parse failures, for example from "1" or "a.b", are rethrown as
				// JsonSerializationException with the reader position and the original exception
				// attached.
				version = new Version((string)reader.Value);
			} catch (Exception ex) {
				throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017551851), CultureInfo.InvariantCulture, reader.Value), ex);
			}
		} else {
			// Numbers and all other token types are refused; only a string token is parsed.
			throw JsonSerializationException.Create(reader, TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017551411), CultureInfo.InvariantCulture, reader.TokenType, reader.Value));
		}
		return version;
	}

	public override bool CanConvert(Type objectType) {
		return objectType == typeof(Version);
	}
}
