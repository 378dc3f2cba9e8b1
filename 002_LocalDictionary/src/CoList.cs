/*
 * Holds each thread's named lists, keyed by managed thread id text, then list name.
 */
using System.Collections.Generic;



namespace LocalDictionary
{
    public static class CoList
    {
        public static Dictionary<string, Dictionary<string, List<string>>> VarLists = new Dictionary<string, Dictionary<string, List<string>>>();

        
    }
}
