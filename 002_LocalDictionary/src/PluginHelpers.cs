using System;
using System.Threading;


namespace LocalDictionary
{
    class PluginHelpers
    {
        /// <summary>
        /// Names the calling thread with 50 random characters so it can key the per-thread store.
        /// </summary>
        public static void ThreadIdGen()
        {
            // Seeded from a new Guid, not the clock, so threads named at the same moment get
            // different names.
            var random = new Random(Guid.NewGuid().GetHashCode());
            var lockit = new object();

            var length = 50;
            const string Characters = "azertyuiopqsdfghjklmwxcvbnAZERTYUIOPQSDFGHJKLMWXCVBN1234567890_-#%!";

            string result = "";

            while (result.Length < length)
            {
                lock (lockit)
                {
                    result = result + Characters[random.Next(Characters.Length)];
                }

                
            }

            lock (lockit)
            {
                // A thread's Name can be set only once; a second call on a named thread throws.
                Thread.CurrentThread.Name = result;
            }
            
        }
        
        /// <summary>
        /// Creates an empty store under this thread's name when none exists yet.
        /// </summary>
        public static void InitDictionaries()
        {
            var threadId = Thread.CurrentThread.Name;

            if (!Cocontainer.VarDictionary.ContainsKey(threadId))
            {
                Cocontainer.VarDictionary.Add(threadId, new System.Collections.Generic.Dictionary<string, string>());
            }
        }

        public static void ClearVarsAndMemory()
        {
            var threadId = Thread.CurrentThread.Name;
            // Other script threads use the store at the same time; a thread never named has none.
            lock (Cocontainer.VarDictionary)
            {
                if (threadId != null && Cocontainer.VarDictionary.ContainsKey(threadId))
                {
                    Cocontainer.VarDictionary.SafeRemove(threadId);
                }
            }
        }
    }
}
