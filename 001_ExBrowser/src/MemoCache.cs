using System;
using System.Collections.Concurrent;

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
