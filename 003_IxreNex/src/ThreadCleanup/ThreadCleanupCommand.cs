using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Security.Permissions;
using IxreNex;
using UBotPlugin;

namespace ThreadCleanup
{
    [Obsolete("Thread.Suspend has been deprecated.  Please use other internal classes in System.Threading, such as Monitor, Mutex, Event, and Semaphore, to synchronize Threads or protect resources.  http://go.microsoft.com/fwlink/?linkid=14202")]
    [SecurityPermission(SecurityAction.Demand, ControlThread = true)]
    internal class ThreadCleanupCommand : IUBotCommand
    {
        private List<string> threadNames;

        private List<string> runningThreads;

        private List<string> suspendedThreads;

        private object syncRoot = new object();

        private object threadLock;

        private readonly List<UBotParameterDefinition> parameterDefinitions;

        public ThreadCleanupCommand()
        {
            this.threadNames = new List<string>();
            this.runningThreads = new List<string>();
            this.suspendedThreads = new List<string>();
            this.threadLock = new ReaderWriterLockSlim();
            this.parameterDefinitions = new List<UBotParameterDefinition>
            {
                new UBotParameterDefinition("MaximumThreads", UBotType.String)
                {
                    Options = new string[]
                    {
                        "",
                        "1",
                        "5",
                        "10",
                        "50",
                        "100"
                    },
                    DefaultValue = "1"
                },
                new UBotParameterDefinition("threadsPrefix", UBotType.String)
                {
                    Options = new string[]
                    {
                        "",
                        "AutoMining"
                    },
                    DefaultValue = "AutoMining"
                }
            };
        }

        public void Execute(IUBotStudio uBotStudio, Dictionary<string, string> parameters)
        {
            // A stop request ends the command before it waits or removes anything.
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;
            try
            {
                // The first option is an empty string. int.Parse then throws, and the outer catch
                // ends the command without waiting or removing anything.
                int maxThreads = int.Parse(parameters["MaximumThreads"]);
                string threadsPrefix = parameters["threadsPrefix"];
                // Nothing in Execute fills this list, so GetThreadNames and ResolveNodeType see it
                // empty after each run.
                threadNames = new List<string>();
                do
                {
                    runningThreads = new List<string>();
                    suspendedThreads = new List<string>();
                    // An empty prefix matches every key. Null entries are filtered here, so the
                    // null check in the loop never skips anything.
                    List<Thread> botThreads =
                        NodeThread.BotThreads.Where(i => i.Value != null && i.Key.StartsWith(threadsPrefix))
                            .Select(t => t.Value).ToList();
                    foreach (Thread thread in botThreads)
                    {
                        if (thread == null)
                        {
                            continue;
                        }
                        // ThreadState is a flags enum; the Background flag is masked out so that
                        // background threads match these cases too.
                        switch (thread.ThreadState & ~ThreadState.Background)
                        {
                            // Finished or aborting threads do not count toward the limit.
                            case ThreadState.Stopped:
                            case ThreadState.AbortRequested:
                            case ThreadState.Aborted:
                                continue;
                            case ThreadState.Running:
                            case ThreadState.WaitSleepJoin:
                                // The prefix is added rather than the thread's name, so each list
                                // holds one entry per counted thread. The StartsWith filters below
                                // therefore count every entry.
                                runningThreads.Add(threadsPrefix);
                                continue;
                            case ThreadState.SuspendRequested:
                            case ThreadState.Suspended:
                                suspendedThreads.Add(threadsPrefix);
                                continue;
                        }
                    }
                }
                // Loops without sleeping and re-reads the registry each pass, returning only once
                // the matching running and suspended threads total at most maxThreads. With a
                // maximum of 5 and 7 such threads, it keeps polling until two finish.
                while (runningThreads.Where(t => t.StartsWith(threadsPrefix)).ToList().Count +
                    suspendedThreads.Where(t => t.StartsWith(threadsPrefix)).ToList().Count > maxThreads);
                // Entries are cleared only when no matching thread is running or suspended.
                // Finished threads alone do not block the cleanup.
                if ((runningThreads.Where(t => t.StartsWith(threadsPrefix)).ToList().Count <= 0
                    && suspendedThreads.Where(t => t.StartsWith(threadsPrefix)).ToList().Count <= 0))
                {
                    // TryRemove is used while enumerating, so the registry must allow removal
                    // during enumeration. Any exception for a single entry is swallowed so the
                    // remaining keys are still tried.
                    foreach (KeyValuePair<string, Thread> item in NodeThread.BotThreads)
                    {
                        try
                        {
                            if (item.Key.StartsWith(threadsPrefix))
                            {
                                NodeThread.BotThreads.TryRemove(item.Key, out Thread _);
                            }
                        }
                        catch (Exception) { }

                    }
                }
            }
            catch
            {
            }
        }

        public string Category
        {
            get
            {
                return "Threads";
            }
        }

        public string CommandName
        {
            get
            {
                return "eMax-Thread-Counter";
            }
        }

        public string FunctionName
        {
            get
            {
                return "Function_eMaxThreadCounter";
            }
        }

        public object GetThreadNames()
        {
            return this.threadNames;
        }

        public bool IsContainer
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            get
            {
                return this.parameterDefinitions;
            }
        }

        public UBotVersion UBotVersion
        {
            get
            {
                return UBotVersion.Standard;
            }
        }

        /// <summary>
        /// The name of the list's runtime type contains "List", so this returns UBotType.List
        /// whenever threadNames is not null.
        /// </summary>
        public UBotType ResolveNodeType()
        {
            string a = string.Empty;

            try
            {
                a = this.threadNames.GetType().Name;
                if (a.Contains("List"))
                {
                    return UBotType.List;
                }
            }
            catch
            {
            }
            try
            {
                if (a.Contains("Dictionary"))
                {
                    return UBotType.Dictionary;
                }
            }
            catch
            {
            }
            return UBotType.String;
        }
    }
}
