/*
 * Two extension helpers: a remove that skips absent keys, and a reader of an exception's last
 * stack-trace line number.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;
using System.Diagnostics;

namespace LocalDictionary
{
    public static class DictionaryHelper
    {
        //for removing keys from dictionary
        public static void SafeRemove<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary.ContainsKey(key))
                dictionary.Remove(key);
        }
    }


    public static class ExceptionHelper
    {
        public static int LineNumber(this Exception e)
        {
            int lineNumber = 0;
            try
            {
                lineNumber = Convert.ToInt32(e.StackTrace.Substring(e.StackTrace.LastIndexOf(":line") + 5));
            }
            catch
            {
            }
            return lineNumber;
        }
    }
}
