using System.Collections.Generic;



namespace LocalDictionary
{
    /// <summary>
    /// Key-value stores per thread, keyed by the generated thread name, then by key.
    /// </summary>
    public static class Cocontainer
    {
        public static Dictionary<string, Dictionary<string, string>> VarDictionary = new Dictionary<string, Dictionary<string, string>>();
    }
}
