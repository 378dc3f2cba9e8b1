/*
 * Keeps a one-to-one pairing between two types in two dictionaries, one per direction, so either
 * side can look up its partner. Add rejects a key that is already paired with a different partner
 * and writes both directions together. Each dictionary uses its own comparer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal sealed class BiDictionary<T0, T1>
{
    private readonly IDictionary<T0, T1> _t0ToT1;
    private readonly IDictionary<T1, T0> _t1ToT0;
    private readonly string _duplicateT0ExceptionMessage;
    private readonly string _duplicateT1ExceptionMessage;

    public BiDictionary()
        : this(EqualityComparer<T0>.Default, EqualityComparer<T1>.Default)
    { }

    /// <summary>
    /// Both duplicate messages come from the same resource id, so the two conflict kinds share the
    /// same text.
    /// </summary>
    public BiDictionary(IEqualityComparer<T0> t0Comparer, IEqualityComparer<T1> t1Comparer)
        : this(t0Comparer, t1Comparer, ResourceStringLoader.ResolveString(2017576463), ResourceStringLoader.ResolveString(2017576463))
    { }

    public BiDictionary(IEqualityComparer<T0> t0Comparer, IEqualityComparer<T1> t1Comparer,
        string duplicateT0ExceptionMessage, string duplicateT1ExceptionMessage)
    {
        this._t0ToT1 = new Dictionary<T0, T1>(t0Comparer);
        this._t1ToT0 = new Dictionary<T1, T0>(t1Comparer);
        _duplicateT0ExceptionMessage = duplicateT0ExceptionMessage;
        _duplicateT1ExceptionMessage = duplicateT1ExceptionMessage;
    }

    public void Add(T0 t0, T1 t1)
    {
        // Ensure uniqueness of t0 transitions
        T1 existingT1;
        if (this._t0ToT1.TryGetValue(t0, out existingT1) && !existingT1.Equals(t1))
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, _duplicateT0ExceptionMessage, t0));

        // Ensure uniqueness of t1 transitions
        T0 existingT0;
        if (this._t1ToT0.TryGetValue(t1, out existingT0) && !existingT0.Equals(t0))
            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, _duplicateT1ExceptionMessage, t1));

        // Add the transition between t0 and t1
        this._t0ToT1.Add(t0, t1);
        this._t1ToT0.Add(t1, t0);
    }

    public bool TryGetSecond(T0 t0, out T1 t1)
    {
        return this._t0ToT1.TryGetValue(t0, out t1);
    }

    public bool TryGetFirst(T1 t1, out T0 t0)
    {
        return this._t1ToT0.TryGetValue(t1, out t0);
    }
}
