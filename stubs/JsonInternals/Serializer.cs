// Stand-in for Json.NET's serializer and converter bases as 001_ExBrowser's files name them (their
// settings read and written through methods, which NuGet's Newtonsoft.Json does not have). Only the
// members those files use. The serializing engine itself is not rebuilt: its entry points throw.
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;

internal abstract class JsonConverterBase
{
    public abstract void WriteJson(JsonWriter writer, object value, SerializerOptions options);

    public abstract object ReadJson(JsonReader reader, Type objectType, object existingValue, SerializerOptions options);

    public abstract bool CanConvert(Type objectType);
}

/// <summary>Base of the date converters: they convert DateTime and DateTimeOffset, nullable or not.</summary>
internal abstract class JsonConverter : JsonConverterBase
{
    public override bool CanConvert(Type objectType)
    {
        Type type = Nullable.GetUnderlyingType(objectType) ?? objectType;
        return type == typeof(DateTime) || type == typeof(DateTimeOffset);
    }
}

/// <summary>Turns a member name into the name written; the flags say where it applies.</summary>
internal abstract class NamingStrategyBase
{
    private bool processDictionaryKeys;
    private bool overrideSpecifiedNames;
    private bool processExtensionDataNames;

    public void SetProcessDictionaryKeys(bool value) { processDictionaryKeys = value; }
    public void SetOverrideSpecifiedNames(bool value) { overrideSpecifiedNames = value; }
    public void SetProcessExtensionDataNames(bool value) { processExtensionDataNames = value; }

    /// <summary>
    /// The three flags are only stored, and nothing here reads them. Json.NET's NamingStrategy
    /// consults them when it names properties, dictionary keys and extension data.
    /// </summary>
    protected abstract string ResolvePropertyName(string name);
}

internal class SerializerOptions
{
    internal HandlingMode handling;

    public static SerializerOptions CreateDefault()
    {
        return new SerializerOptions();
    }

    internal virtual void OnError(ResultEventArgs e)
    {
        _changeHandlers?.Invoke(this, e);
    }

    public object ReadInternal(JsonReader reader, Type objectType)
    {
        return ReadValue(reader, objectType);
    }

    public void PopulateInternal(JsonReader reader, object target)
    {
        PopulateValue(reader, target);
    }

    public void WriteInternal(JsonWriter writer, object value)
    {
        WriteTypedValue(writer, value, null);
    }

    private EventHandler<ResultEventArgs> _changeHandlers;
    public virtual void AddChangeHandler(EventHandler<ResultEventArgs> handler) { _changeHandlers += handler; }
    public virtual void RemoveChangeHandler(EventHandler<ResultEventArgs> handler) { _changeHandlers -= handler; }
    private ReferenceCallback _callback;
    public virtual ReferenceCallback Callback() { return _callback; }
    public virtual void Callback(ReferenceCallback value) { _callback = value; }
    private LoggerBase _scope;
    public virtual LoggerBase Scope() { return _scope; }
    public virtual void Scope(LoggerBase value) { _scope = value; }
    private IEqualityComparer _comparer;
    public virtual IEqualityComparer Comparer() { return _comparer; }
    public virtual void Comparer(IEqualityComparer value) { _comparer = value; }
    private ConverterCollection _converters;
    public virtual ConverterCollection Resolver() { return _converters ?? (_converters = new ConverterCollection()); }
    private ValueConverter _converter;
    public virtual ValueConverter Converter() { return _converter; }
    public virtual void Converter(ValueConverter value) { _converter = value; }
    private PolicySettings _policy;
    public virtual PolicySettings Policy() { return _policy; }
    public virtual void Policy(PolicySettings value) { _policy = value; }
    private MemberMapper _mapper;
    public virtual MemberMapper Mapper() { return _mapper; }
    public virtual void Mapper(MemberMapper value) { _mapper = value; }
    private ContractProvider _provider;
    public virtual ContractProvider Provider() { return _provider; }
    public virtual void Provider(ContractProvider value) { _provider = value; }
    private SelectorMode _selector;
    public virtual SelectorMode Selector() { return _selector; }
    public virtual void Selector(SelectorMode value) { _selector = value; }
    private ValidationMode _validator;
    public virtual ValidationMode Validator() { return _validator; }
    public virtual void Validator(ValidationMode value) { _validator = value; }
    private ObjectFactory _factory;
    public virtual ObjectFactory Factory() { return _factory; }
    public virtual void Factory(ObjectFactory value) { _factory = value; }
    private ObjectBuilder _builder;
    public virtual ObjectBuilder Builder() { return _builder; }
    public virtual void Builder(ObjectBuilder value) { _builder = value; }
    private LoaderMode _loader;
    public virtual LoaderMode Loader() { return _loader; }
    public virtual void Loader(LoaderMode value) { _loader = value; }
    private FormatterAssemblyStyle _assemblyStyle;
    public virtual FormatterAssemblyStyle AssemblyStyle() { return _assemblyStyle; }
    public virtual void AssemblyStyle(FormatterAssemblyStyle value) { _assemblyStyle = value; }
    private FilterMode _filter;
    public virtual FilterMode Filter() { return _filter; }
    public virtual void Filter(FilterMode value) { _filter = value; }
    private ReaderMode _reader;
    public virtual ReaderMode Reader() { return _reader; }
    public virtual void Reader(ReaderMode value) { _reader = value; }
    private SerializationBinder _binder;
    public virtual SerializationBinder Binder() { return _binder; }
    public virtual void Binder(SerializationBinder value) { _binder = value; }
    private ISerializationBinder _writer;
    public virtual ISerializationBinder Writer() { return _writer; }
    public virtual void Writer(ISerializationBinder value) { _writer = value; }
    private StreamingContext _context;
    public virtual StreamingContext Context() { return _context; }
    public virtual void Context(StreamingContext value) { _context = value; }
    private SurrogateMode _surrogate;
    public virtual SurrogateMode Surrogate() { return _surrogate; }
    public virtual void Surrogate(SurrogateMode value) { _surrogate = value; }
    private DateFormatMode _materializer;
    public virtual DateFormatMode Materializer() { return _materializer; }
    public virtual void Materializer(DateFormatMode value) { _materializer = value; }
    private DateTimeZoneHandling _sorter;
    public virtual DateTimeZoneHandling Sorter() { return _sorter; }
    public virtual void Sorter(DateTimeZoneHandling value) { _sorter = value; }
    private GroupingMode _grouper;
    public virtual GroupingMode Grouper() { return _grouper; }
    public virtual void Grouper(GroupingMode value) { _grouper = value; }
    private IndexMode _indexer;
    public virtual IndexMode Indexer() { return _indexer; }
    public virtual void Indexer(IndexMode value) { _indexer = value; }
    private TrackingMode _tracker;
    public virtual TrackingMode Tracker() { return _tracker; }
    public virtual void Tracker(TrackingMode value) { _tracker = value; }
    private CacheMode _cache;
    public virtual CacheMode Cache() { return _cache; }
    public virtual void Cache(CacheMode value) { _cache = value; }
    private string _label;
    public virtual string Label() { return _label; }
    public virtual void Label(string value) { _label = value; }
    private CultureInfo _culture;
    public virtual CultureInfo Culture() { return _culture; }
    public virtual void Culture(CultureInfo value) { _culture = value; }
    private int? _limit;
    public virtual int? Limit() { return _limit; }
    public virtual void Limit(int? value) { _limit = value; }
    private bool _isEnabled;
    public virtual bool IsEnabled() { return _isEnabled; }
    public virtual void IsEnabled(bool value) { _isEnabled = value; }
    internal virtual object ReadValue(JsonReader reader, Type objectType) { return new ReadStep(this).Read(reader, objectType, false); }
    internal virtual void PopulateValue(JsonReader reader, object target) { new ReadStep(this).Populate(reader, target); }
    internal virtual void WriteTypedValue(JsonWriter writer, object value, Type objectType) { new WriteStep(this).Write(writer, value, objectType); }
}

/// <summary>What the serializer knows of a type: its kind, the type created for it, its error callbacks.</summary>
internal class ConverterSource
{
    private readonly Type underlyingType;
    private Type createdType;
    internal ObjectKind ContractKind;
    internal bool IsReadOnlyOrFixedSize;
    private readonly System.Collections.Generic.List<Action<object, StreamingContext, ErrorContext>> errorCallbacks = new System.Collections.Generic.List<Action<object, StreamingContext, ErrorContext>>();

    internal ConverterSource(Type underlyingType)
    {
        this.underlyingType = underlyingType;
        createdType = underlyingType;
    }

    public Type GetUnderlyingType()
    {
        return underlyingType;
    }

    public Type GetCreatedType()
    {
        return createdType;
    }

    public void SetCreatedType(Type value)
    {
        createdType = value;
    }

    internal void InvokeOnError(object target, StreamingContext context, ErrorContext errorContext)
    {
        // Nothing adds to errorCallbacks here, so this never calls anything. Json.NET's contract
        // runs the OnError methods its resolver gathered from the type.
        foreach (Action<object, StreamingContext, ErrorContext> callback in errorCallbacks)
        {
            callback(target, context, errorContext);
        }
    }
}

internal enum ObjectKind { Object, Array, Primitive, String, Dictionary, Dynamic, Serializable, StartObject }

/// <summary>An error met while (de)serializing, whether it was traced and whether a handler took it.</summary>
internal sealed class ErrorContext
{
    private readonly Exception error;
    private bool traced;
    private bool handled;

    internal ErrorContext(object originalObject, object member, string path, Exception error)
    {
        OriginalObject = originalObject;
        Member = member;
        Path = path;
        this.error = error;
    }

    public object OriginalObject { get; }

    public object Member { get; }

    public string Path { get; }

    public Exception GetError() { return error; }

    internal bool IsTraced() { return traced; }

    internal void SetTraced(bool value) { traced = value; }

    public bool IsHandled() { return handled; }

    public void SetHandled(bool value) { handled = value; }
}

/// <summary>A serialized member: its name, whether it is left out, where it is declared, its handling.</summary>
internal sealed class KeyedItem
{
    private readonly string name;
    private readonly Type declaringType;
    private bool ignored;
    private HandlingMode? handling;

    public KeyedItem(string name, Type declaringType)
    {
        this.name = name;
        this.declaringType = declaringType;
    }

    public string GetName() { return name; }

    public bool IsIgnored() { return ignored; }

    public void SetIgnored(bool value) { ignored = value; }

    public Type GetDeclaringType() { return declaringType; }

    public HandlingMode? GetHandling() { return handling; }

    public void SetHandling(HandlingMode? value) { handling = value; }
}

/// <summary>What a container says of its items' handling.</summary>
internal sealed class ContainerInfo
{
    private HandlingMode? handling;

    public HandlingMode? GetHandling() { return handling; }

    public void SetHandling(HandlingMode? value) { handling = value; }
}

/// <summary>Reads values for the serializer: the reading engine is not rebuilt, so reading throws.</summary>
internal sealed class ReadStep : StepBase
{
    public ReadStep(SerializerOptions options) : base(options)
    {
    }

    /// <summary>
    /// Read and Populate always throw here. So ReadInternal and PopulateInternal on
    /// SerializerOptions never return a value or fill a target. Json.NET's reader deserializes at
    /// this point.
    /// </summary>
    public object Read(JsonReader reader, Type objectType, bool checkAdditionalContent)
    {
        throw new NotSupportedException("The serializer's reading engine is not part of this stand-in");
    }

    public void Populate(JsonReader reader, object target)
    {
        throw new NotSupportedException("The serializer's reading engine is not part of this stand-in");
    }
}

/// <summary>Writes values for the serializer: the writing engine is not rebuilt, so writing throws.</summary>
internal sealed class WriteStep : StepBase
{
    public WriteStep(SerializerOptions options) : base(options)
    {
    }

    /// <summary>
    /// This always throws, so WriteInternal never writes anything. Json.NET's writer serializes the
    /// value at this point.
    /// </summary>
    public void Write(JsonWriter writer, object value, Type objectType)
    {
        throw new NotSupportedException("The serializer's writing engine is not part of this stand-in");
    }
}

/// <summary>Options a container type declares for itself.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
internal sealed class ContainerOptionsAttribute : Attribute
{
    public Type ConverterType { get; set; }

    public object[] ConverterParameters { get; set; }

    public bool? Ordered { get; set; }

    public NullHandling? NullValueHandling { get; set; }

    public MemberSerializationMode? MemberSerialization { get; set; }
}

internal static class TypeReflector
{
    public static T GetAttribute<T>(Type type) where T : Attribute
    {
        return (T)Attribute.GetCustomAttribute(type, typeof(T), true);
    }

    public static JsonConverterBase CreateConverterInstance(Type converterType, object[] parameters)
    {
        return (JsonConverterBase)Activator.CreateInstance(converterType, parameters ?? new object[0]);
    }
}
