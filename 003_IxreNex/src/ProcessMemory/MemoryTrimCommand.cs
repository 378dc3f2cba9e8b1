/*
 * Trims memory for the host process, and optionally all its descendant processes, either once or
 * repeatedly on a timer. Execute copies the plugin parameters into fields, then either starts a
 * System.Timers.Timer that calls CleanMemory every interval seconds, or stops any timer and cleans
 * once. CleanMemory picks its work by target: a forced garbage collection queued on the WPF
 * dispatcher, a working-set trim through OpenProcess, EmptyWorkingSet and
 * SetProcessWorkingSetSize, or both. Child trimming walks the process tree recursively through WMI
 * queries keyed by parent id. The static fields interval, enabled, trimmedProcessCount and
 * isTrimmingChildren are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UBotPlugin;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Management;
using System.Windows;
namespace ProcessMemory
{
    internal partial class MemoryTrimCommand : IUBotCommand
    {
	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
        {
            // Stops before any parameter is read whenever the guard call returns true.
            if (Guards.UpdateManager.WarnIfNotActivated()) return;
            try
            {
                // A missing key throws KeyNotFoundException, which lands in the catch below.
                // Fields assigned before the failure keep their new values.
                target = parameters["bla"];

                bool run = bool.Parse(parameters["enable"]);

                // Returns only when both conditions hold: enable is false and the lowercased
                // process name equals the literal. In every other case, enable=false still carries
                // on.
                if (!run && Process.GetCurrentProcess().ProcessName.ToLower() == "adgnjsb") return;

                includeChildren = bool.Parse(parameters["GC"]);
                // int.Parse throws FormatException on non-numeric text, and the catch below
                // reports it.
                interval = int.Parse(parameters["interval"]);
                enabled = bool.Parse(parameters["cycle"]);

                if (enabled)
                {
                    // Clamps the interval to at least 5 seconds. For example, an input of 2
                    // becomes 5, so the timer fires every 5000 ms.
                    if (interval < 5) interval = 5;
                    StartTimer();
                }
                else
                {
                    // Disables a timer left by an earlier periodic Execute, so a one-shot call
                    // does not leave cycling running.
                    if (timer != null) timer.Enabled = false;
                    CleanMemory();
                }
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void StartTimer()
        {
            // Disables the previous timer before replacing it, so repeated Execute calls do not
            // leave two timers firing.
            if (timer != null) timer.Enabled = false;
            timer = new System.Timers.Timer();
            timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
            // Converts seconds to milliseconds: 30 becomes 30000. Elapsed runs on a thread-pool
            // thread, which is why CollectManagedMemory goes through the dispatcher.
            timer.Interval = interval * 1000;
            timer.Enabled = true; 
        } 

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            CleanMemory();
        } 

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void CleanMemory()
        {
            // The comparisons are case-sensitive. The empty option, and any text other than "Self"
            // or "uBot", falls through to doing both steps.
            if (target == "Self")
            {
                CollectManagedMemory();
                return;
            }

            if (target == "uBot")
            {
                TrimWorkingSets(includeChildren);
                return;
            }

            CollectManagedMemory();
            TrimWorkingSets(includeChildren);
        }

	[MethodImpl(MethodImplOptions.NoInlining)]
	void TrimWorkingSets(bool includeChildren)
        {
            // Counts child processes that were attempted, including those whose handle could not
            // be opened.
            trimmedProcessCount = 0;
            // SetProcessWorkingSetSize needs SetQuota access. If the open fails, the method
            // returns here and the children are skipped as well.
            IntPtr intPtr = OpenProcessHandle(Process.GetCurrentProcess(), ProcessAccessFlags.SetQuota);
            if (intPtr == IntPtr.Zero)
                return;

            for (int index = 0; index < 1000; ++index)
            {
                EmptyWorkingSet(intPtr); 
                // Passing -1 for both the minimum and the maximum asks Windows to remove as many
                // pages as it can from the working set.
                SetProcessWorkingSetSize(intPtr, -1, -1);
            }

            CloseHandle(intPtr);

            // The static isTrimmingChildren flag keeps a timer tick from starting a second tree
            // walk while one is still running.
            if (!includeChildren || isTrimmingChildren)
                return;

            List<Process> processes = new List<Process>();
            TrimChildProcesses(processes, (uint)Process.GetCurrentProcess().Id);
        }

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void TrimChildProcesses(List<Process> processes, uint parentId)
        {
            isTrimmingChildren = true;
            // The query text comes from the string table with the parent id appended. Each result
            // row is one process whose parent is parentId.
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(string.Concat(GetString(7632), parentId));
            ManagementObjectCollection results = searcher.Get();
            if (results.Count > 0)
            {
                foreach (ManagementBaseObject result in results)
                {
                    // The property value is unboxed as uint, then cast to int for the Process API.
                    uint childId = (uint)result[GetString(7736)];
                    int processId = (int)childId;
                    // Skips the current process, which the caller has already trimmed.
                    if (processId != Process.GetCurrentProcess().Id)
                    {
                        // Incremented before the open is attempted, so failed opens still count.
                        trimmedProcessCount++;
                        try
                        {
                            // GetProcessById throws if the child exits between the query and this
                            // call. The empty catch absorbs that, and the walk still recurses into
                            // that id.
                            IntPtr intPtr = OpenProcessHandle(Process.GetProcessById(processId), ProcessAccessFlags.SetQuota);
                            if (intPtr == IntPtr.Zero)
                                continue;

                            for (int index = 0; index < 1000; ++index)
                            {
                                EmptyWorkingSet(intPtr);
                                SetProcessWorkingSetSize(intPtr, -1, -1);
                            }

                            CloseHandle(intPtr);
                        }
                        catch (Exception)
                        {
                        }
                        // Descends one level per call, so the recursion depth equals the depth of
                        // the process tree.
                        TrimChildProcesses(processes, childId);
                    }
                }
            }
            isTrimmingChildren = false;
        }

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void CollectManagedMemory()
        {
            // BeginInvoke only queues the work on the UI thread, so CleanMemory returns before the
            // collection runs. It needs Application.Current to be non-null.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                // The sequence is collect, run pending finalizers, then collect again, so objects
                // released by finalizers are reclaimed in the second pass.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.WaitForFullGCComplete();
                GC.Collect();
            }));
        }


	[MethodImpl(MethodImplOptions.NoInlining)]
	public static IntPtr OpenProcessHandle(Process proc, ProcessAccessFlags flags)
        {
            // Handles are not inheritable. A failed open returns IntPtr.Zero, which both callers
            // check before use.
            return OpenProcess(flags, false, proc.Id);
        }
 
        public string Category
        {
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    get { return "VB" + (this.GetType().GetInterface("IVBCommand") == null ? "ScriptingLanguageCommands" : ".NET"); }
        }

        public string CommandName
        {
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    get { return "dotNetRAM_Cleaning_Professional"; }
        }

        public string FunctionName
        {
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    get { return "dotNetRAM_Cleaning_Professional"; }
        }
        /// <summary>
        /// Returned by GetCommandValue, and its runtime type drives GetValueType.
        /// </summary>
        private object returnValue = "";
        private string target;
        private bool includeChildren;

	[MethodImpl(MethodImplOptions.NoInlining)]
        public UBotType GetValueType()
        {
            // For the initial "" value, Name is "String". Contains is case-sensitive, so neither
            // check matches and UBotType.String is returned.
            string typeName = returnValue.GetType().Name;
            if (typeName.Contains("DateTime"))
            {
                return UBotType.UBotList;
            }
            if (typeName.Contains("string"))
            {
                return UBotType.UBotVariable;
            }
            return UBotType.String;
        }
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	static MemoryTrimCommand()
        {
            // Static defaults. Execute overwrites interval and enabled on every successful parse.
            enabled = true;
            interval = 30;
            trimmedProcessCount = 0;
            isTrimmingChildren = false;
        }

        /// <summary>
        /// Filled by the constructor in the order the parameters are added.
        /// </summary>
        private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();
 
        public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions
        {
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    get { return parameterDefinitions; }
        }

        public UBotPlugin.UBotVersion UBotVersion
        {
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    get { return UBotVersion.Standard; }
        }

	[MethodImpl(MethodImplOptions.NoInlining)]
        public object GetCommandValue()
        {
            return this.returnValue;
        }
        public bool IsContainer
        {
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    get { return false; }
        }
        private static int interval;
        private static bool enabled;
        private static int trimmedProcessCount;
        private static bool isTrimmingChildren;
        private System.Timers.Timer timer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MemoryTrimCommand()
        {
            UBotParameterDefinition uBotParameterDefinition;

            // The options feed target in CleanMemory. The default "Self" only queues a managed
            // collection.
            uBotParameterDefinition = new UBotParameterDefinition("bla", UBotType.String)
            {
                Options = new string[] { "", "Self", "uBot", GetString(7572) }
            };
            uBotParameterDefinition.DefaultValue = "Self";
            parameterDefinitions.Add(uBotParameterDefinition);

            uBotParameterDefinition = new UBotParameterDefinition("interval", UBotType.String)
            {
                Options = new string[] { GetString(6968), GetString(6976), GetString(6984), GetString(6992), GetString(7000), GetString(7008), GetString(7018), GetString(7028), GetString(7038), GetString(7048) }
            };
            uBotParameterDefinition.DefaultValue = GetString(6984);
            parameterDefinitions.Add(uBotParameterDefinition);

            uBotParameterDefinition = new UBotParameterDefinition("GC", UBotType.String)
            {
                Options = new string[] { "false", "true" }
            };
            // Despite the key name, this value drives includeChildren, that is, whether descendant
            // processes are trimmed.
            uBotParameterDefinition.DefaultValue = "true";
            parameterDefinitions.Add(uBotParameterDefinition);

            uBotParameterDefinition = new UBotParameterDefinition("enable", UBotType.String)
            {
                Options = new string[] { "false", "true" }
            };
            uBotParameterDefinition.DefaultValue = "true";
            parameterDefinitions.Add(uBotParameterDefinition);

            uBotParameterDefinition = new UBotParameterDefinition("cycle", UBotType.String)
            {
                Options = new string[] { "false", "true" }
            };
            // The default false makes Execute clean once rather than start the timer.
            uBotParameterDefinition.DefaultValue = "false";
            parameterDefinitions.Add(uBotParameterDefinition);
        }

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string GetString(int id)
        {
            // Every numeric id used in this class resolves through StringResources.StringTable.
            return StringResources.StringTable.Get(id);
        }

	[DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	static extern bool SetProcessWorkingSetSize(IntPtr p, int p1, int p2);

	/// <summary>
	/// EmptyWorkingSet comes from psapi and removes as many pages as possible from the process
	/// working set.
	/// </summary>
	[DllImport("psapi", EntryPoint = "EmptyWorkingSet")]
	public static extern bool EmptyWorkingSet(IntPtr process_handle);

	[DllImport("kernel32", EntryPoint = "CloseHandle")]
	public static extern int CloseHandle(IntPtr handle);

	[DllImport("kernel32.dll", EntryPoint = "OpenProcess")]
	public static extern IntPtr OpenProcess(MemoryTrimCommand.ProcessAccessFlags dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        /// <summary>Access rights for OpenProcess; SetQuota is what SetProcessWorkingSetSize needs.</summary>
        [Flags]
        public enum ProcessAccessFlags : uint
        {
            SetQuota = 0x0100
        }
    }
}
