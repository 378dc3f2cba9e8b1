/*
 * Reads and writes members of dynamic objects by name through DLR call sites. The sites are held
 * in two caches keyed by member name, built by CreateGetSite and CreateSetSite. The Try methods
 * treat a result equal to DynamicErrorMarker.ErrorResult as failure and return false instead of
 * passing it on. The constructor marks the contract as dynamic and builds a keyed collection for
 * the underlying type.
 */
using System;
using System.Dynamic;
using System.Runtime.CompilerServices;

internal sealed class DynamicMemberBridge : JsonPropertyOptions
{
    private readonly KeyedItemCollection _wrapper;
    /// <summary>
    /// Only stored and returned here; nothing in this class applies it.
    /// </summary>
    private Func<string, string> _formatter;
    private readonly MemoCache<string, CallSite<Func<CallSite, object, object>>> _getSites = new MemoCache<string, CallSite<Func<CallSite, object, object>>>(CreateGetSite);
    private readonly MemoCache<string, CallSite<Func<CallSite, object, object, object>>> _setSites = new MemoCache<string, CallSite<Func<CallSite, object, object, object>>>(CreateSetSite);

    public DynamicMemberBridge(Type type)
        : base(type)
    {
        ContractKind = ObjectKind.Dynamic;
        this._wrapper = new KeyedItemCollection(GetUnderlyingType());
    }

    public KeyedItemCollection GetWrapper()
    {
        return this._wrapper;
    }

    public Func<string, string> GetFormatter()
    {
        return this._formatter;
    }

    public void SetFormatter(Func<string, string> formatter)
    {
        this._formatter = formatter;
    }

    private static CallSite<Func<CallSite, object, object>> CreateGetSite(string name)
    {
        // The binder is created with DynamicMemberExtensions as its context type and wrapped in
        // NoThrowGetMemberBinder.
        return CallSite<Func<CallSite, object, object>>.Create(
            new NoThrowGetMemberBinder((GetMemberBinder)DynamicMemberExtensions.BinderFactory.CreateGetBinder(name, typeof(DynamicMemberExtensions))));
    }

    private static CallSite<Func<CallSite, object, object, object>> CreateSetSite(string name)
    {
        return CallSite<Func<CallSite, object, object, object>>.Create(
            new NoThrowSetMemberBinder((SetMemberBinder)DynamicMemberExtensions.BinderFactory.CreateSetBinder(name, typeof(DynamicMemberExtensions))));
    }

    internal bool TryGetMemberValue(IDynamicMetaObjectProvider provider, string name, out object value)
    {
        ArgumentGuard.ThrowIfNull(provider, ResourceStringLoader.ResolveString(2017535472));
        CallSite<Func<CallSite, object, object>> site = this._getSites.Get(name);
        // A call site's Target is invoked with the site itself as the first argument, as the DLR
        // requires.
        object result = site.Target(site, provider);
        if (result != DynamicErrorMarker.ErrorResult)
        {
            value = result;
            return true;
        }
        // On failure, value is null. Only the return value tells this apart from a member whose
        // value really is null.
        value = null;
        return false;
    }

    internal bool TrySetMemberValue(IDynamicMetaObjectProvider provider, string name, object value)
    {
        ArgumentGuard.ThrowIfNull(provider, ResourceStringLoader.ResolveString(2017535472));
        CallSite<Func<CallSite, object, object, object>> site = this._setSites.Get(name);
        // Returns true unless the set site returns the error marker; any other result value is
        // discarded.
        return site.Target(site, provider, value) != DynamicErrorMarker.ErrorResult;
    }
}
