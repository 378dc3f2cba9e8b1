// Stand-in for more Json.NET internals that 001_ExBrowser's converter, contract and path files use
// (NuGet's Newtonsoft.Json keeps them internal, or takes its own serializer where these files hand
// their SerializerOptions): only the members those files use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

/// <summary>A BSON object id: its 12 bytes.</summary>
internal sealed class ObjectIdValue
{
    private readonly byte[] value;

    public ObjectIdValue(byte[] value)
    {
        if (value == null || value.Length != 12)
        {
            throw new ArgumentException("An ObjectId must be 12 bytes", nameof(value));
        }
        this.value = value;
    }

    public byte[] GetValue()
    {
        return value;
    }
}

/// <summary>A contract resolver that says what name a data table is written under.</summary>
internal class TableNameResolver : ContractProvider
{
    public virtual string GetResolvedPropertyName(string name)
    {
        return name;
    }
}

/// <summary>Reads and writes a DataTable by handing it to Newtonsoft.Json's own DataTableConverter.</summary>
internal sealed class DataTableConverter : JsonConverterBase
{
    private static readonly Newtonsoft.Json.Converters.DataTableConverter Inner = new Newtonsoft.Json.Converters.DataTableConverter();

    public override void WriteJson(JsonWriter writer, object value, SerializerOptions options)
    {
        Inner.WriteJson(writer, value, Newtonsoft.Json.JsonSerializer.CreateDefault());
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, SerializerOptions options)
    {
        return Inner.ReadJson(reader, objectType, existingValue, Newtonsoft.Json.JsonSerializer.CreateDefault());
    }

    public override bool CanConvert(Type objectType)
    {
        return Inner.CanConvert(objectType);
    }
}

/// <summary>What a dynamic member access that failed gives back instead of throwing.</summary>
internal static class DynamicErrorMarker
{
    public static readonly object ErrorResult = new object();
}

internal sealed class NoThrowGetMemberBinder : GetMemberBinder
{
    private readonly GetMemberBinder innerBinder;

    public NoThrowGetMemberBinder(GetMemberBinder innerBinder) : base(innerBinder.Name, innerBinder.IgnoreCase)
    {
        this.innerBinder = innerBinder;
    }

    public override DynamicMetaObject FallbackGetMember(DynamicMetaObject target, DynamicMetaObject errorSuggestion)
    {
        DynamicMetaObject result = innerBinder.Bind(target, new DynamicMetaObject[0]);
        return NoThrow.Wrap(result);
    }
}

internal sealed class NoThrowSetMemberBinder : SetMemberBinder
{
    private readonly SetMemberBinder innerBinder;

    public NoThrowSetMemberBinder(SetMemberBinder innerBinder) : base(innerBinder.Name, innerBinder.IgnoreCase)
    {
        this.innerBinder = innerBinder;
    }

    public override DynamicMetaObject FallbackSetMember(DynamicMetaObject target, DynamicMetaObject value, DynamicMetaObject errorSuggestion)
    {
        DynamicMetaObject result = innerBinder.Bind(target, new[] { value });
        return NoThrow.Wrap(result);
    }
}

internal static class NoThrow
{
    /// <summary>A binding whose thrown exception becomes DynamicErrorMarker.ErrorResult.</summary>
    public static DynamicMetaObject Wrap(DynamicMetaObject result)
    {
        System.Linq.Expressions.Expression body = System.Linq.Expressions.Expression.TryCatch(
            System.Linq.Expressions.Expression.Convert(result.Expression, typeof(object)),
            System.Linq.Expressions.Expression.Catch(typeof(Exception),
                System.Linq.Expressions.Expression.Constant(DynamicErrorMarker.ErrorResult)));
        return new DynamicMetaObject(body, result.Restrictions);
    }
}

/// <summary>A dictionary seen through the non-generic IDictionary interface.</summary>
internal abstract class DictionaryWrapper
{
    public abstract IDictionary UnderlyingDictionary();
}

internal sealed class DictionaryWrapperImpl<TKey, TValue> : DictionaryWrapper
{
    private readonly IDictionary<TKey, TValue> dictionary;

    public DictionaryWrapperImpl(IDictionary<TKey, TValue> dictionary)
    {
        this.dictionary = dictionary;
    }

    public override IDictionary UnderlyingDictionary()
    {
        return dictionary.ToDictionary(pair => pair.Key, pair => pair.Value);
    }
}

/// <summary>Immutable dictionary types: none is served here, so none resolves.</summary>
internal static class DictionaryResolver
{
    public static bool TryResolveImmutable(Type underlyingType, Type keyType, Type valueType, out Type createdType, out CompiledInvoker<object> invoker)
    {
        createdType = null;
        invoker = null;
        return false;
    }
}

/// <summary>Runs a path's filters in order, each on what the one before it gave.</summary>
internal static class PathFilterEvaluator
{
    public static IEnumerable<SchemaValue> Evaluate(List<ParentNavigator> filters, SchemaValue root, SchemaValue current, bool errorWhenNoMatch)
    {
        IEnumerable<SchemaValue> values = new[] { current };
        foreach (ParentNavigator filter in filters)
        {
            values = filter.Evaluate(root, values, errorWhenNoMatch);
        }
        return values;
    }
}
