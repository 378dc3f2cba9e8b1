using System;
using System.Collections.Generic;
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

    public override void WriteJson(JsonWriter writer, object value, SerializerOptions options)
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
