/*
 * Presents the settings of a read step or a write step as a SerializerOptions object. Each
 * settings getter and setter passes straight through to the step's context. A change made through
 * this wrapper is therefore a change to that shared context, seen by anything else holding it.
 * Only the three value operations differ: reading and populating go through the ReadStep when
 * there is one, and writing goes through the WriteStep. Otherwise the context's own internal
 * methods do that work. GetOwner reports which step the wrapper was built for.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;

internal sealed class ForwardingWrapper : SerializerOptions
{
    /// <summary>
    /// Set only by the ReadStep constructor. It is null when the wrapper was built from a
    /// WriteStep, and that null is what sends ReadValue and PopulateValue to the context.
    /// </summary>
    private readonly ReadStep readStep;

    /// <summary>
    /// Set only by the WriteStep constructor. Whether it is null decides which branch
    /// WriteTypedValue takes.
    /// </summary>
    private readonly WriteStep writeStep;

    /// <summary>
    /// The step's context as it was at construction. The wrapper keeps this reference even if the
    /// step's context member is later reassigned.
    /// </summary>
    private readonly SerializerOptions inner;

    public ForwardingWrapper(ReadStep reader)
    {
        // The guard is called before reader is used. The context then comes from the step itself,
        // so the wrapper's settings and the step's reads work on the same object.
        ArgumentGuard.ThrowIfNull(reader, ResourceStringLoader.ResolveString(2017575342));
        this.readStep = reader;
        this.inner = reader.context;
    }

    public ForwardingWrapper(WriteStep writer)
    {
        // Mirrors the reader constructor: readStep stays null and the context comes from the
        // writer.
        ArgumentGuard.ThrowIfNull(writer, ResourceStringLoader.ResolveString(2017575301));
        this.writeStep = writer;
        this.inner = writer.context;
    }

    /// <summary>
    /// Handlers are stored by the inner context. The wrapper itself holds no state besides its
    /// three fields.
    /// </summary>
    [SpecialName]
    public override void AddChangeHandler(EventHandler<ResultEventArgs> handler)
    {
        this.inner.AddChangeHandler(handler);
    }

    [SpecialName]
    public override void RemoveChangeHandler(EventHandler<ResultEventArgs> handler)
    {
        this.inner.RemoveChangeHandler(handler);
    }

    [SpecialName]
    public override ReferenceCallback Callback()
    {
        return this.inner.Callback();
    }

    [SpecialName]
    public override void Callback(ReferenceCallback value)
    {
        this.inner.Callback(value);
    }

    [SpecialName]
    public override LoggerBase Scope()
    {
        return this.inner.Scope();
    }

    [SpecialName]
    public override void Scope(LoggerBase value)
    {
        this.inner.Scope(value);
    }

    [SpecialName]
    public override IEqualityComparer Comparer()
    {
        return this.inner.Comparer();
    }

    [SpecialName]
    public override void Comparer(IEqualityComparer value)
    {
        this.inner.Comparer(value);
    }

    /// <summary>
    /// Only a getter is overridden for Resolver; this class has no matching setter.
    /// </summary>
    [SpecialName]
    public override ConverterCollection Resolver()
    {
        return this.inner.Resolver();
    }

    [SpecialName]
    public override ValueConverter Converter()
    {
        return this.inner.Converter();
    }

    [SpecialName]
    public override void Converter(ValueConverter value)
    {
        this.inner.Converter(value);
    }

    /// <summary>
    /// Policy, like every other setting below, is read from and written to the inner context
    /// without any change or check added here.
    /// </summary>
    [SpecialName]
    public override PolicySettings Policy()
    {
        return this.inner.Policy();
    }

    [SpecialName]
    public override void Policy(PolicySettings value)
    {
        this.inner.Policy(value);
    }

    [SpecialName]
    public override MemberMapper Mapper()
    {
        return this.inner.Mapper();
    }

    [SpecialName]
    public override void Mapper(MemberMapper value)
    {
        this.inner.Mapper(value);
    }

    [SpecialName]
    public override ContractProvider Provider()
    {
        return this.inner.Provider();
    }

    [SpecialName]
    public override void Provider(ContractProvider value)
    {
        this.inner.Provider(value);
    }

    [SpecialName]
    public override SelectorMode Selector()
    {
        return this.inner.Selector();
    }

    [SpecialName]
    public override void Selector(SelectorMode value)
    {
        this.inner.Selector(value);
    }

    [SpecialName]
    public override ValidationMode Validator()
    {
        return this.inner.Validator();
    }

    [SpecialName]
    public override void Validator(ValidationMode value)
    {
        this.inner.Validator(value);
    }

    [SpecialName]
    public override ObjectFactory Factory()
    {
        return this.inner.Factory();
    }

    [SpecialName]
    public override void Factory(ObjectFactory value)
    {
        this.inner.Factory(value);
    }

    [SpecialName]
    public override ObjectBuilder Builder()
    {
        return this.inner.Builder();
    }

    [SpecialName]
    public override void Builder(ObjectBuilder value)
    {
        this.inner.Builder(value);
    }

    [SpecialName]
    public override LoaderMode Loader()
    {
        return this.inner.Loader();
    }

    [SpecialName]
    public override void Loader(LoaderMode value)
    {
        this.inner.Loader(value);
    }

    [SpecialName]
    public override FormatterAssemblyStyle AssemblyStyle()
    {
        return this.inner.AssemblyStyle();
    }

    [SpecialName]
    public override void AssemblyStyle(FormatterAssemblyStyle value)
    {
        this.inner.AssemblyStyle(value);
    }

    [SpecialName]
    public override FilterMode Filter()
    {
        return this.inner.Filter();
    }

    [SpecialName]
    public override void Filter(FilterMode value)
    {
        this.inner.Filter(value);
    }

    [SpecialName]
    public override ReaderMode Reader()
    {
        return this.inner.Reader();
    }

    [SpecialName]
    public override void Reader(ReaderMode value)
    {
        this.inner.Reader(value);
    }

    [SpecialName]
    public override SerializationBinder Binder()
    {
        return this.inner.Binder();
    }

    [SpecialName]
    public override void Binder(SerializationBinder value)
    {
        this.inner.Binder(value);
    }

    [SpecialName]
    public override ISerializationBinder Writer()
    {
        return this.inner.Writer();
    }

    [SpecialName]
    public override void Writer(ISerializationBinder value)
    {
        this.inner.Writer(value);
    }

    [SpecialName]
    public override StreamingContext Context()
    {
        return this.inner.Context();
    }

    [SpecialName]
    public override void Context(StreamingContext value)
    {
        this.inner.Context(value);
    }

    [SpecialName]
    public override SurrogateMode Surrogate()
    {
        return this.inner.Surrogate();
    }

    [SpecialName]
    public override void Surrogate(SurrogateMode value)
    {
        this.inner.Surrogate(value);
    }

    [SpecialName]
    public override DateFormatMode Materializer()
    {
        return this.inner.Materializer();
    }

    [SpecialName]
    public override void Materializer(DateFormatMode value)
    {
        this.inner.Materializer(value);
    }

    [SpecialName]
    public override DateTimeZoneHandling Sorter()
    {
        return this.inner.Sorter();
    }

    [SpecialName]
    public override void Sorter(DateTimeZoneHandling value)
    {
        this.inner.Sorter(value);
    }

    [SpecialName]
    public override GroupingMode Grouper()
    {
        return this.inner.Grouper();
    }

    [SpecialName]
    public override void Grouper(GroupingMode value)
    {
        this.inner.Grouper(value);
    }

    [SpecialName]
    public override IndexMode Indexer()
    {
        return this.inner.Indexer();
    }

    [SpecialName]
    public override void Indexer(IndexMode value)
    {
        this.inner.Indexer(value);
    }

    [SpecialName]
    public override TrackingMode Tracker()
    {
        return this.inner.Tracker();
    }

    [SpecialName]
    public override void Tracker(TrackingMode value)
    {
        this.inner.Tracker(value);
    }

    [SpecialName]
    public override CacheMode Cache()
    {
        return this.inner.Cache();
    }

    [SpecialName]
    public override void Cache(CacheMode value)
    {
        this.inner.Cache(value);
    }

    [SpecialName]
    public override string Label()
    {
        return this.inner.Label();
    }

    [SpecialName]
    public override void Label(string value)
    {
        this.inner.Label(value);
    }

    [SpecialName]
    public override CultureInfo Culture()
    {
        return this.inner.Culture();
    }

    [SpecialName]
    public override void Culture(CultureInfo value)
    {
        this.inner.Culture(value);
    }

    /// <summary>
    /// Null passes through unchanged in both directions; no default or range check is added.
    /// </summary>
    [SpecialName]
    public override int? Limit()
    {
        return this.inner.Limit();
    }

    [SpecialName]
    public override void Limit(int? value)
    {
        this.inner.Limit(value);
    }

    [SpecialName]
    public override bool IsEnabled()
    {
        return this.inner.IsEnabled();
    }

    [SpecialName]
    public override void IsEnabled(bool value)
    {
        this.inner.IsEnabled(value);
    }

    /// <summary>
    /// Checks the read step first. Since each constructor sets just one of the two fields, the
    /// result is the step this wrapper was created from.
    /// </summary>
    internal StepBase GetOwner()
    {
        if (this.readStep != null)
        {
            return this.readStep;
        }

        return this.writeStep;
    }

    /// <summary>
    /// With a ReadStep, the step's own Read runs with its third argument false. Without one, the
    /// context's ReadInternal reads from the reader directly.
    /// </summary>
    internal override object ReadValue(JsonReader reader, Type objectType)
    {
        if (this.readStep != null)
        {
            return this.readStep.Read(reader, objectType, false);
        }

        return this.inner.ReadInternal(reader, objectType);
    }

    /// <summary>
    /// Same split as ReadValue: the ReadStep fills the existing target when present; otherwise the
    /// context's PopulateInternal does.
    /// </summary>
    internal override void PopulateValue(JsonReader reader, object target)
    {
        if (this.readStep != null)
        {
            this.readStep.Populate(reader, target);
            return;
        }

        this.inner.PopulateInternal(reader, target);
    }

    /// <summary>
    /// Branches on writeStep, so a wrapper built from a ReadStep always writes through the context.
    /// That fallback passes only the writer and value; objectType is not handed to WriteInternal.
    /// </summary>
    internal override void WriteTypedValue(JsonWriter writer, object value, Type objectType)
    {
        if (this.writeStep != null)
        {
            this.writeStep.Write(writer, value, objectType);
            return;
        }

        this.inner.WriteInternal(writer, value);
    }
}
