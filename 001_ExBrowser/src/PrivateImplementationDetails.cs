using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Globalization;
using Newtonsoft.Json;

internal sealed class ObjectJsonConverter : JsonConverterBase
{
    /// <summary>
    /// This accepts every type, so registering it takes over all reads it is offered.
    /// </summary>
    public override bool CanConvert(Type objectType)
    {
        return true;
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, SerializerOptions options)
    {
        return ReadValue(reader);
    }

    public override void WriteJson(DataSetWriter writer, object value, SerializerOptions options)
    {
        // With no options, nothing is written.
        if (options != null)
        {
            options.WriteInternal(writer, value);
        }
    }

    /// <summary>
    /// Objects become Dictionary&lt;string, object&gt;, arrays become object[], and any other token
    /// gives its raw value; nesting is handled by recursion.
    /// </summary>
    private object ReadValue(JsonReader reader)
    {
        object result = null;
        if (reader != null)
        {
            reader.ReadAndAssert();
            if (reader.TokenType == JsonToken.StartObject)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                {
                    string key = reader.Value.ToString();
                    // This moves off the property name onto its value before recursing.
                    reader.Read();
                    // Dictionary.Add throws if one object repeats a property name.
                    dictionary.Add(key, ReadValue(reader));
                }
                result = dictionary;
            }
            else if (reader.TokenType == JsonToken.StartArray)
            {
                List<object> list = new List<object>();
                while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                {
                    list.Add(ReadValue(reader));
                }
                result = list.ToArray();
            }
            else
            {
                result = reader.Value;
            }
        }
        return result;
    }
}
internal abstract class TypedJsonConverter<T0> : JsonConverterBase
{
    public sealed override void WriteJson(DataSetWriter writer, object value, SerializerOptions options)
    {
        // A null value passes only when the check on T0 allows it; any other value must be a T0.
        if (!(value != null ? value is T0 : TypeHelper.AllowsNull(typeof(T0))))
        {
            throw new JsonSerializationException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017553885), CultureInfo.InvariantCulture, typeof(T0)));
        }
        WriteJson(writer, (T0)value, options);
    }

    public abstract void WriteJson(DataSetWriter writer, T0 value, SerializerOptions options);

    public sealed override object ReadJson(JsonReader reader, Type objectType, object existingValue, SerializerOptions options)
    {
        // A null existing value reaches the typed overload as default(T0) with hasExistingValue
        // false, so it is not mistaken for a real default.
        bool isNull = existingValue == null;
        if (!isNull && !(existingValue is T0))
        {
            throw new JsonSerializationException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017553412), CultureInfo.InvariantCulture, typeof(T0)));
        }
        TypedJsonConverter<T0> converter = this;
        JsonReader currentReader = reader;
        Type type = objectType;
        T0 typedValue = default(T0);
        if (!isNull) {
            typedValue = (T0)existingValue;
        }
        return converter.ReadJson(currentReader, type, typedValue, !isNull, options);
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
internal sealed class MemoCache<T0, T1>
{
    private readonly ConcurrentDictionary<T0, T1> cache;

    private readonly Func<T0, T1> valueFactory;

    public MemoCache(Func<T0, T1> factory)
    {
        ArgumentGuard.ThrowIfNull(factory, ResourceStringLoader.ResolveString(2017540172));
        valueFactory = factory;
        cache = new ConcurrentDictionary<T0, T1>();
    }

    /// <summary>
    /// Under concurrent calls the factory may run more than once for a key, but only one result is
    /// kept. A null key throws, and a factory exception caches nothing.
    /// </summary>
    public T1 Get(T0 key)
    {
        return cache.GetOrAdd(key, valueFactory);
    }
}
internal sealed class NodeNameFilter : ParentNavigator
{
    private string nodeName;

    public NodeNameFilter() { }

    public string GetNodeName()
    {
        return nodeName;
    }

    public void SetNodeName(string name)
    {
        nodeName = name;
    }

    public override System.Collections.Generic.IEnumerable<SchemaValue> Evaluate(SchemaValue root, System.Collections.Generic.IEnumerable<SchemaValue> current, bool errorWhenNoMatch)
    {
        foreach (SchemaValue item in current)
        {
            // A null name acts as a wildcard: each input item is yielded itself, along with every
            // non-property node found after it.
            if (GetNodeName() == null)
            {
                yield return item;
            }
            SchemaValue value = item;
            while (true)
            {
                value = ParentNavigator.GetNextSibling(item, value as ItemGroup, value);
                if (value == null)
                {
                    break;
                }
                JsonPropertyNode property = value as JsonPropertyNode;
                if (property != null)
                {
                    // Only properties whose name matches exactly yield their values, never the
                    // property nodes themselves.
                    if (property.Name == GetNodeName())
                    {
                        yield return property.Value;
                    }
                }
                else if (GetNodeName() == null)
                {
                    yield return value;
                }
            }
        }
    }
}
internal sealed class FixedSizeTypeConverter : ConverterSource
{
    public FixedSizeTypeConverter(Type type) : base(type)
    {
        ContractKind = ObjectKind.StartObject;
    }
}
