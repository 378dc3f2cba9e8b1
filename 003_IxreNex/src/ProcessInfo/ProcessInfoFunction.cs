/*
 * Implements a UBot plugin command that reports one fact about the process it runs in, chosen
 * through a single drop-down parameter. The constructor builds that parameter's option list.
 * Execute switches on the chosen option string and stores the answer as text in returnValue, which
 * ReturnValue and ReturnValueType expose. Most options read Process.GetCurrentProcess() or a
 * FileInfo over the main module's executable. The memory options go through GetProcessWorkingSet,
 * which polls a performance counter, and the CPU option goes through GetProcessCpuUsageWmi, which
 * samples WMI across a one-second sleep.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;
using UBotPlugin;

namespace ProcessInfo
{
    internal class ProcessInfoFunction : IUBotFunction
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ProcessInfoFunction()

        {
            // Starting as an empty string rather than null lets ReturnValueType call GetType()
            // before Execute has ever run.
            this.returnValue = "";

            this.parameterDefinitions = (new List<UBotParameterDefinition>());
            // Each option string must match a case label in Execute exactly, including the leading
            // "!". An option with no matching case leaves the previous result in place.
            this.parameterDefinitions.Add(new UBotParameterDefinition("!Process Info:", UBotType.String)
            {
                Options = (new string[] { "!Name", "!Window Title", "!Executable", "!Start Time", "!Process Id", "!Responding", "!Start Time (Short Date)", "!Session ID",
                    "!File Date (Created)", "!File Date (Last Access)", "!File Date (Last Write)", "!File Attributes", "!File Directory", "!File Name", "!File Size (B)", "!Process Window Style",
                    "!Allocated CPU (%)", "!Allocated Memory (B)", "!Allocated Memory (MB)", "!Allocated Memory (GB)" }),
                DefaultValue = "!Name"
            });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Execute(IUBotStudio env, Dictionary<string, string> parameters)
        {
            // The Dictionary indexer throws KeyNotFoundException if no value arrives under this
            // name.
            string key = parameters["!Process Info:"];
            // This is built before the switch, so the main module's path is read for every option,
            // not only the file ones. FileInfo loads the file's details from disk on the first
            // property access.
            FileInfo fileInfo = new FileInfo(Process.GetCurrentProcess().MainModule.FileName);
            // This is the divisor for the MB and GB conversions, and the divisions run in floating
            // point so the fraction is kept.
            float bytesPerKilobyte = 1024f;
            // There is no default branch, so an unrecognised key returns without touching
            // returnValue.
            switch (key)
            {
                case "!Name":
                    this.returnValue = Process.GetCurrentProcess().ProcessName;
                    return;

                case "!Window Title":
                    this.returnValue = Process.GetCurrentProcess().MainWindowTitle;
                    return;

                case "!Executable":
                    this.returnValue = Process.GetCurrentProcess().MainModule.FileName;
                    return;

                case "!Start Time":
                    // InvariantCulture gives the same date-time layout on every machine. The
                    // short-date options below follow the current culture instead.
                    this.returnValue = Process.GetCurrentProcess().StartTime.ToString(CultureInfo.InvariantCulture);
                    return;

                case "!Process Id":
                    this.returnValue = Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
                    return;

                case "!Responding":
                    this.returnValue = Process.GetCurrentProcess().Responding.ToString();
                    return;

                case "!Start Time (Short Date)":
                    this.returnValue = Process.GetCurrentProcess().StartTime.ToString("d");
                    return;

                case "!Session ID":
                    this.returnValue = Process.GetCurrentProcess().SessionId.ToString(CultureInfo.InvariantCulture);
                    return;

                case "!File Date (Created)":
                    this.returnValue = fileInfo.CreationTime.ToString("d");
                    return;

                case "!File Date (Last Access)":
                    this.returnValue = fileInfo.LastAccessTime.ToString("d");
                    return;

                case "!File Date (Last Write)":
                    this.returnValue = fileInfo.LastWriteTime.ToString("d");
                    return;

                case "!File Attributes":
                    // The "d" format on an enum prints its numeric value, so combined flags show
                    // as one integer: ReadOnly (1) plus Archive (32) gives "33".
                    this.returnValue = fileInfo.Attributes.ToString("d");
                    return;

                case "!File Directory":
                    this.returnValue = fileInfo.DirectoryName;
                    return;

                case "!File Name":
                    this.returnValue = fileInfo.Name;
                    return;

                case "!File Size (B)":
                    this.returnValue = fileInfo.Length.ToString(CultureInfo.InvariantCulture);
                    return;

                case "!Process Window Style":
                    this.returnValue = Process.GetCurrentProcess().StartInfo.WindowStyle.ToString();
                    return;

                case "!Allocated CPU (%)":
                    this.returnValue = ProcessInfoFunction.GetProcessCpuUsageWmi(Process.GetCurrentProcess().Id);
                    return;

                case "!Allocated Memory (B)":
                    // Format "0" drops the fraction of the counter's float value.
                    this.returnValue = ProcessInfoFunction.GetProcessWorkingSet(Process.GetCurrentProcess().Id).ToString("0", CultureInfo.InvariantCulture);
                    return;

                case "!Allocated Memory (MB)":
                    // Worked example: 52,428,800 from the counter divided twice by 1024 prints as
                    // "50.00".
                    this.returnValue = (ProcessInfoFunction.GetProcessWorkingSet(Process.GetCurrentProcess().Id) / bytesPerKilobyte / bytesPerKilobyte).ToString("0.00", CultureInfo.InvariantCulture);
                    return;

                case "!Allocated Memory (GB)":
                    // Dividing three times by 1024 turns 52,428,800 into "0.0488281"; the seven
                    // decimals keep small values from showing as zero.
                    this.returnValue = (ProcessInfoFunction.GetProcessWorkingSet(Process.GetCurrentProcess().Id) / bytesPerKilobyte / bytesPerKilobyte / bytesPerKilobyte).ToString("0.0000000", CultureInfo.InvariantCulture);
                    return;
            }
        }

        /// <summary>
        /// Looks up the counter instance by process name, then retries NextValue once a second
        /// until it reads above zero. The call therefore blocks for as long as the counter reports
        /// zero or less.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static float GetProcessWorkingSet(int processId)
        {
            // This reads the "Working Set" counter: the process's memory in bytes.
            PerformanceCounter performanceCounter = new PerformanceCounter();
            performanceCounter.CategoryName = "Process";
            performanceCounter.CounterName = "Working Set";
            // Counter instances are named by process name, so the process ID is only used to find
            // that name.
            performanceCounter.InstanceName = Process.GetProcessById(processId).ProcessName;
            float num = performanceCounter.NextValue();
            while (num <= 0f)
            {
                Thread.Sleep(1000);
                num = performanceCounter.NextValue();
            }
            return num;
        }

        /// <summary>
        /// Estimates the process's CPU share as a whole-number percent by reading its user and
        /// kernel times from WMI twice, one second apart. Example: on 4 processors, a process busy
        /// on one core for the full 1,000 ms adds 10,000,000 to the summed times. (10,000,000 +
        /// 1000) / (1000 * 100 * 4) = 25.0025, which is returned as "25".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProcessCpuUsageWmi(int processId)
        {
            // The query matches by ID. If nothing matches, the loop body never runs and the method
            // returns "0".
            ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Process WHERE ProcessID=" + processId);
            decimal cpuUsage = default(decimal);
            ManagementObjectCollection.ManagementObjectEnumerator managementObjectEnumerator = managementObjectSearcher.Get().GetEnumerator();
            try
            {
                while (managementObjectEnumerator.MoveNext())
                {
                    ManagementObject managementObject = (ManagementObject)managementObjectEnumerator.Current;
                    DateTime startTime = DateTime.Now;
                    // Get() reloads the object's properties from WMI. Without it, the second
                    // reading would repeat the first and the difference would be zero.
                    managementObject.Get();
                    ulong cpuTimeBefore = Convert.ToUInt64(managementObject.Properties["UserModeTime"].Value) + Convert.ToUInt64(managementObject.Properties["KernelModeTime"].Value);
                    Thread.Sleep(1000);
                    DateTime endTime = DateTime.Now;
                    managementObject.Get();
                    ulong cpuTimeAfter = Convert.ToUInt64(managementObject.Properties["UserModeTime"].Value) + Convert.ToUInt64(managementObject.Properties["KernelModeTime"].Value);
                    // The measured wall-clock time is the divisor, not the nominal 1000 ms, so a
                    // late wake-up from Sleep does not inflate the percentage.
                    TimeSpan timeSpan = endTime - startTime;
                    decimal elapsedMilliseconds = Convert.ToDecimal(timeSpan.TotalMilliseconds);
                    // Each match overwrites cpuUsage, so if several objects came back, the last
                    // one would set the result.
                    cpuUsage = Convert.ToDecimal(cpuTimeAfter - cpuTimeBefore + 1000uL) / (elapsedMilliseconds * 100m * Environment.ProcessorCount);
                }
            }
            finally
            {
                if (managementObjectEnumerator != null)
                {
                    managementObjectEnumerator.Dispose();
                }
            }
            return cpuUsage.ToString("0");
        }

        public string Category
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Yields "CategoryAdvanced" when the class does not implement an interface named
                // IAdvanced, and "Category" when it does.
                return "Category" + (this.GetType().GetInterface("IAdvanced") == null ? "Advanced" : "");
            }
        }

        public string CommandName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Process : Get Info";
            }
        }

        public string FunctionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "ProcessInfo";
            }
        }

        public object ReturnValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.returnValue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsHidden()
        {
            return false;
        }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.parameterDefinitions;
            }
        }

        public UBotVersion UBotVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return UBotVersion.Standard;
            }
        }

        public UBotType ReturnValueType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Chooses the host type from the runtime type name of returnValue. Every
                // assignment in Execute stores a string, so the DateTime and Boolean branches
                // match only if returnValue holds such a value some other way.
                string text = this.returnValue.GetType().Name;
                if (text.Contains("DateTime"))
                {
                    return UBotType.DateTime;
                }
                if (text.Contains("Boolean"))
                {
                    return UBotType.Boolean;
                }
                return UBotType.String;
            }
        }

        /// <summary>
        /// Holds the latest result. Execute writes it, and ReturnValue and ReturnValueType read it.
        /// </summary>
        private object returnValue;

        private readonly List<UBotParameterDefinition> parameterDefinitions;
    }
}
