/*
 * Holds thread bookkeeping shared across the whole process: a counter, five concurrent string bags
 * and a name-to-thread map. The static constructor creates them all once, before first use, and
 * sets the counter to zero.
 */
using System.Collections.Concurrent;

namespace IxreNex
{
    public static class NodeThread
    {
        public static long Count;
        /// <summary>
        /// A ConcurrentBag keeps duplicates in no order, and TryTake removes an arbitrary item
        /// rather than a chosen name.
        /// </summary>
        public static ConcurrentBag<string> ThreadsRuninglList;
        public static ConcurrentBag<string> ThreadsStopList;
        public static ConcurrentBag<string> ThreadsPauseList;
        public static ConcurrentBag<string> ThreadsIsAliveList;
        public static ConcurrentBag<string> ThreadsTypeList;
        /// <summary>
        /// Keyed by string, so adding a thread under a key already present needs TryAdd to fail or
        /// the indexer to replace it.
        /// </summary>
        public static ConcurrentDictionary<string, System.Threading.Thread> BotThreads;

        static NodeThread()
        {
            ThreadsRuninglList = new ConcurrentBag<string>();
            ThreadsTypeList = new ConcurrentBag<string>();
            ThreadsStopList = new ConcurrentBag<string>();
            ThreadsPauseList = new ConcurrentBag<string>();
            ThreadsIsAliveList = new ConcurrentBag<string>();
            Count = 0;
            BotThreads = new ConcurrentDictionary<string, System.Threading.Thread>();
        }
    }
}
