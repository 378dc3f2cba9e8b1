using System;
using System.Globalization;

internal abstract class TypedJsonConverter<T0> : JsonConverterBase
{
    public sealed override void WriteJson(JsonWriter writer, object value, SerializerOptions options)
    {
        // A null value passes only when the check on T0 allows it; any other value must be a T0.
        if (!(value != null ? value is T0 : TypeHelper.AllowsNull(typeof(T0))))
        {
            throw new JsonSerializationException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017553885), CultureInfo.InvariantCulture, typeof(T0)));
        }
        WriteJson(writer, (T0)value, options);
    }

    public abstract void WriteJson(JsonWriter writer, T0 value, SerializerOptions options);

    public sealed override object ReadJson(JsonReader reader, Type objectType, object existingValue, SerializerOptions options)
    {
        // A null existing value reaches the typed overload as default(T0) with hasExistingValue
        // false, so it is not mistaken for a real default.
        bool isNull = existingValue == null;
        if (!isNull && !(existingValue is T0))
        {
            throw new JsonSerializationException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017553412), CultureInfo.InvariantCulture, typeof(T0)));
        }
        T0 typedValue = default(T0);
        if (!isNull) {
            typedValue = (T0)existingValue;
        }
        return ReadJson(reader, objectType, typedValue, !isNull, options);
    }

    public abstract T0 ReadJson(JsonReader reader, Type objectType, T0 existingValue, bool hasExistingValue, SerializerOptions options);

    /// <summary>
    /// This is true for T0 and any type assignable to it.
    /// </summary>
    public sealed override bool CanConvert(Type objectType)
    {
        return typeof(T0).IsAssignableFrom(objectType);
    }
}
