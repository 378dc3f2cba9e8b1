/*
 * Looks up a key and returns the supplied default when the key is absent; a null key throws from
 * TryGetValue.
 */
using System.Collections.Generic;

internal static class DictionaryHelper
{
    public static TValue GetValueOrDefault<TKey, TValue>(
        Dictionary<TKey, TValue> dict, TKey key, TValue defaultValue) where TKey : class
    {
        TValue value;
        if (!dict.TryGetValue(key, out value))
            return defaultValue;
        return value;
    }
}
