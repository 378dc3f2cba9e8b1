/*
 * Reports how many of the host's registered bot threads are running, paused or stopped, counting
 * only threads whose key in NodeThread.BotThreads starts with a chosen prefix. Execute reads five
 * parameters, rebuilds the shared static NodeThread bags by sorting each matching thread by its
 * ThreadState, then fills _returnValue with up to three counts. When no matching thread is running
 * or paused, their entries are removed from BotThreads. ReturnValue and ReturnValueType expose the
 * list that the latest Execute call built.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections.Concurrent;
using System.Security.Permissions;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using IxreNex;
namespace Functions
{
    [Obsolete("Thread.Suspend has been deprecated.  Please use other internal classes in System.Threading, such as Monitor, Mutex, Event, and Semaphore, to synchronize Threads or protect resources.  http://go.microsoft.com/fwlink/?linkid=14202", false)]
    [SecurityPermission(SecurityAction.Demand, ControlThread = true)]
    internal class ThreadStatusFunction : UBotPlugin.IUBotFunction
    {
        /// <summary>
        /// Result of the latest Execute call, replaced on every call and read through ReturnValue
        /// and ReturnValueType.
        /// </summary>
        private List<string> _returnValue;

        /// <summary>
        /// Built once in the constructor; Execute looks up the incoming values by the same
        /// string-table names.
        /// </summary>
        private readonly List<UBotPlugin.UBotParameterDefinition> _parameters;
        private object _syncRoot;
        private object _stateLock;
        public ThreadStatusFunction()
        {
            _returnValue = new List<string>();
            _syncRoot = new object();
            _stateLock = new object();
            _parameters = new List<UBotPlugin.UBotParameterDefinition>();

            // The first four parameters share two options and are later read with bool.Parse, so
            // any value that is not a boolean literal throws and ends in the error result.
            _parameters.Add(new UBotPlugin.UBotParameterDefinition(StringResources.StringTable.Get(18858), UBotPlugin.UBotType.String) { Options = new string[] { StringResources.StringTable.Get(7086), StringResources.StringTable.Get(7098) }, DefaultValue = StringResources.StringTable.Get(7086) });
            _parameters.Add(new UBotPlugin.UBotParameterDefinition(StringResources.StringTable.Get(18886), UBotPlugin.UBotType.String) { Options = new string[] { StringResources.StringTable.Get(7086), StringResources.StringTable.Get(7098) }, DefaultValue = StringResources.StringTable.Get(7086) });
            _parameters.Add(new UBotPlugin.UBotParameterDefinition(StringResources.StringTable.Get(18914), UBotPlugin.UBotType.String) { Options = new string[] { StringResources.StringTable.Get(7086), StringResources.StringTable.Get(7098) }, DefaultValue = StringResources.StringTable.Get(7086) });
            _parameters.Add(new UBotPlugin.UBotParameterDefinition(StringResources.StringTable.Get(18944), UBotPlugin.UBotType.String) { Options = new string[] { StringResources.StringTable.Get(7086), StringResources.StringTable.Get(7098) }, DefaultValue = StringResources.StringTable.Get(7086) });
            // Prefix parameter; the empty option makes StartsWith match every key, so all
            // registered threads are counted.
            _parameters.Add(new UBotPlugin.UBotParameterDefinition(StringResources.StringTable.Get(18696), UBotPlugin.UBotType.String) { Options = new string[] { "", StringResources.StringTable.Get(18728) }, DefaultValue = StringResources.StringTable.Get(18728) });
        }
        public void Execute(UBotPlugin.IUBotStudio UBotStudioObject, Dictionary<string, string> parameters)
        {
            // Returns before doing any work, leaving _returnValue as it was from the previous
            // call.
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;
            try
            {
                // A missing key or unparsable value here throws into the outer catch, so a bad
                // parameter never yields partial counts.
                bool showReadyThreads = bool.Parse(parameters[StringResources.StringTable.Get(18858)]);
                var threadsPrefix = parameters[StringResources.StringTable.Get(18696)];
                bool showPendingThreads = bool.Parse(parameters[StringResources.StringTable.Get(18886)]);
                bool showStopThreads = bool.Parse(parameters[StringResources.StringTable.Get(18914)]);
                bool convertIntToString = bool.Parse(parameters[StringResources.StringTable.Get(18944)]);
                _returnValue = new List<string>();
                // Replacing the static bags on each call makes the counts reflect this call only,
                // but other code holding the old bags will not see new entries.
                NodeThread.ThreadsRuninglList = new ConcurrentBag<string>();
                NodeThread.ThreadsStopList = new ConcurrentBag<string>();
                NodeThread.ThreadsPauseList = new ConcurrentBag<string>();
                // Ensures the query below has a dictionary to read when no thread has been
                // registered yet.
                if (NodeThread.BotThreads == null)
                    NodeThread.BotThreads = new ConcurrentDictionary<string, Thread>();

                // ToList takes a snapshot of the matching threads, so the switch reads states from
                // a fixed set even if BotThreads changes meanwhile. Example: prefix "job" with
                // "job1" Running, "job2" Stopped and "other" Running puts one entry in the running
                // bag and one in the stop bag.
                foreach (Thread thread in (from kvp in NodeThread.BotThreads
                                           where kvp.Value != null && kvp.Key.StartsWith(threadsPrefix)
                                           select kvp.Value).ToList()) {
                    if(thread != null) {
                        {
                            // ThreadState is a flags value; the Background flag is masked out so
                            // that background threads match these cases too.
                            switch (thread.ThreadState & ~System.Threading.ThreadState.Background)
                            {
                                // Only exact states are matched after masking Background, so
                                // Unstarted, StopRequested, or combined flags such as
                                // WaitSleepJoin with SuspendRequested fall through and are not
                                // counted.
                                case System.Threading.ThreadState.Stopped:
                                case System.Threading.ThreadState.AbortRequested:
                                case System.Threading.ThreadState.Aborted:
                                    {
                                        // One entry per thread is added, so a bag's size equals
                                        // the number of matching threads in that state.
                                        NodeThread.ThreadsStopList.Add(threadsPrefix);

                                        break;
                                    }
                                case System.Threading.ThreadState.SuspendRequested:
                                case System.Threading.ThreadState.Suspended:
                                    {
                                        NodeThread.ThreadsPauseList.Add(threadsPrefix);

                                        break;
                                    }
                                case System.Threading.ThreadState.Running:
                                case System.Threading.ThreadState.WaitSleepJoin:
                                    {
                                        NodeThread.ThreadsRuninglList.Add(threadsPrefix);

                                        break;
                                    }
                            }
                        }
                    }
                }

                // Entries are added in the order running, paused, stopped, each only when its flag
                // is set, so with all three flags off the result is an empty list. With labels on,
                // each count follows a string-table prefix; otherwise it is the bare number, e.g.
                // "1".
                if (convertIntToString)
                {
                    if(showReadyThreads)
                        _returnValue.Add(StringResources.StringTable.Get(18968) + NodeThread.ThreadsRuninglList.Where(t => t.StartsWith(threadsPrefix)).ToList().Count);

                    if (showPendingThreads)
                        _returnValue.Add(StringResources.StringTable.Get(18988) + NodeThread.ThreadsPauseList.Where(t => t.StartsWith(threadsPrefix)).ToList().Count);

                    if (showStopThreads)
                        _returnValue.Add( StringResources.StringTable.Get(19008) + NodeThread.ThreadsStopList.Where(t => t.StartsWith(threadsPrefix)).ToList().Count);
                }
                else
                {
                    if (showReadyThreads)
                        _returnValue.Add(NodeThread.ThreadsRuninglList.Where(t => t.StartsWith(threadsPrefix)).ToList().Count + "");
                    if (showPendingThreads)
                        _returnValue.Add(NodeThread.ThreadsPauseList.Where(t => t.StartsWith(threadsPrefix)).ToList().Count + "");
                    if (showStopThreads)
                        _returnValue.Add(NodeThread.ThreadsStopList.Where(t => t.StartsWith(threadsPrefix)).ToList().Count + "");
                }

                //clear botthreads dict
                if (NodeThread.ThreadsRuninglList.Where(t => t.StartsWith(threadsPrefix)).ToList().Count <= 0 && NodeThread.ThreadsPauseList.Where(t => t.StartsWith(threadsPrefix)).ToList().Count <= 0)
                {
                    // Runs only when no matching thread is running or paused, so stopped and
                    // uncounted threads under this prefix are dropped together.
                    // ConcurrentDictionary allows removal while it is being enumerated.
                    foreach (var item in NodeThread.BotThreads)
                    {
                        try
                        {
                            if (item.Key.StartsWith(threadsPrefix))
                            {
                                Thread t;
                                NodeThread.BotThreads.TryRemove(item.Key, out t);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch
            {
                // Any failure above replaces the result with a single-entry list holding a
                // string-table message.
                _returnValue = new List<string> {  StringResources.StringTable.Get(19030) };
            }
        }
        /// <summary>
        /// Marshals onto the UI thread with the synchronous Dispatcher.Invoke, finds a named button
        /// in the main window and triggers it through its automation peer's Invoke pattern, as a
        /// user click would. Nothing happens if the name does not resolve to a Button.
        /// </summary>
        private void ClickWindowButton()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Application.Current.MainWindow.FindName(StringResources.StringTable.Get(9512)) is System.Windows.Controls.Button button)
                {
                    ButtonAutomationPeer peer = new ButtonAutomationPeer(button);
                    if (peer.GetPattern(PatternInterface.Invoke) is System.Windows.Automation.Provider.IInvokeProvider invokeProv)
                        invokeProv.Invoke();
                }
            });
        }
        public string Category
        {
            get
            {
                // Appends one of two string-table suffixes depending on whether this type
                // implements an interface whose name comes from the string table.
                return StringResources.StringTable.Get(18754) + (this.GetType().GetInterface(StringResources.StringTable.Get(7318)) == null ? StringResources.StringTable.Get(7372) : StringResources.StringTable.Get(7348));
            }
        }

        public string CommandName
        {
            get
            {
                return StringResources.StringTable.Get(19048);
            }
        }

        public string FunctionName
        {
            get
            {
                return StringResources.StringTable.Get(19098);
            }
        }

        public object ReturnValue
        {
            get
            {
                return _returnValue;
            }
        }

        /// <summary>
        /// Each Execute replaces the static NodeThread bags and _returnValue, so overlapping runs
        /// would mix their results.
        /// </summary>
        public bool CanRunConcurrently()
        {
            return false;
        }

        public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions
        {
            get
            {
                return _parameters;
            }
        }

        public UBotPlugin.UBotVersion UBotVersion
        {
            get
            {
                return UBotPlugin.UBotVersion.Standard;
            }
        }

        public UBotPlugin.UBotType ReturnValueType
        {
            get
            {
                // Decides from the runtime type name of _returnValue, which after Execute is
                // always a List<string>; the list check comes first, then the variable check, with
                // String as the fallback.
                string type = _returnValue.GetType().Name;

                if (type.Contains(StringResources.StringTable.Get(7500)))
                    return UBotPlugin.UBotType.UBotList;

                if (type.Contains(StringResources.StringTable.Get(7522)))
                    return UBotPlugin.UBotType.UBotVariable;

                return UBotPlugin.UBotType.String;
            }
        }
    }
}
