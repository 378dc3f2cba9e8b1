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
            // A new Random per call seeds from the clock, so threads named at the same moment can
            // get the same name.
            var random = new Random();
            var lockit = new object();

            var length = 50;
            const string XRX = "azertyuiopqsdfghjklmwxcvbnAZERTYUIOPQSDFGHJKLMWXCVBN1234567890_-#%!";

            string result = "";

            while (result.Length < length)
            {
                lock (lockit)
                {
                    result = result + XRX[random.Next(XRX.Length)];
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
            if (Cocontainer.VarDictionary.ContainsKey(threadId))
            {
                Cocontainer.VarDictionary.SafeRemove(threadId);
            }
        }
    }
}
