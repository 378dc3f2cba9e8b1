/*
 * Shows the host window's taskbar progress for a running script by polling a script variable and
 * mapping it to a fraction of a given maximum. Execute reads the command's parameters into static
 * fields. On a start action it resets the taskbar item and launches a background thread that calls
 * MonitorProgress every 500 ms until progress passes 99 percent or a stop action clears isRunning.
 * Every change to the taskbar goes through ResetTaskbarItem or UpdateTaskbar, which re-invoke
 * themselves on the WPF dispatcher when called off the UI thread. All state except the studio and
 * arguments is static, so every instance of the command shares one progress display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Threading;
using UBotPlugin;

namespace TaskbarProgressPlugin
{
	internal partial class TaskbarProgressCommand : IUBotCommand
	{
		/// <summary>
		/// Declares five parameters in a fixed order: a variable to watch, a maximum with preset
		/// options, a progress state, a description and an action. Execute and MonitorProgress look
		/// parameters up by the same keys, so renaming one here means changing it there too.
		/// </summary>
		public TaskbarProgressCommand()
		{
			TaskbarProgressCommand.InitializeHost();
			this.returnValue = "";
			this.parameterDefinitions = new List<UBotParameterDefinition>();
			global::Startup.Bootstrapper.InitializeInstance(this);
			this.parameterDefinitions.Add(new UBotParameterDefinition((string)TaskbarProgressCommand.LookupString(17168), UBotType.UBotVariable));
			this.parameterDefinitions.Add(new UBotParameterDefinition((string)TaskbarProgressCommand.LookupString(17182), UBotType.String)
			{
				Options = new string[]
				{
					(string)TaskbarProgressCommand.LookupString(17210),
					(string)TaskbarProgressCommand.LookupString(14042),
					(string)TaskbarProgressCommand.LookupString(8098)
				}
			});
			// Last() refers to the definition added just above, so each SetDefaultValue call must
			// directly follow the Add it belongs to.
			TaskbarProgressCommand.SetDefaultValue(this.parameterDefinitions.Last<UBotParameterDefinition>(), TaskbarProgressCommand.LookupString(14042));
			this.parameterDefinitions.Add(new UBotParameterDefinition((string)TaskbarProgressCommand.LookupString(7832), UBotType.String)
			{
				Options = new string[]
				{
					(string)TaskbarProgressCommand.LookupString(10510),
					(string)TaskbarProgressCommand.LookupString(17218),
					(string)TaskbarProgressCommand.LookupString(2532),
					(string)TaskbarProgressCommand.LookupString(17234),
					(string)TaskbarProgressCommand.LookupString(7960)
				}
			});
			TaskbarProgressCommand.SetDefaultValue(this.parameterDefinitions.Last<UBotParameterDefinition>(), TaskbarProgressCommand.LookupString(10510));
			this.parameterDefinitions.Add(new UBotParameterDefinition((string)TaskbarProgressCommand.LookupString(17264), UBotType.String));
			// Only two of the three action options are handled in Execute; any other value just
			// refreshes the static fields without touching the taskbar.
			this.parameterDefinitions.Add(new UBotParameterDefinition((string)TaskbarProgressCommand.LookupString(7534), UBotType.String)
			{
				Options = new string[]
				{
					(string)TaskbarProgressCommand.LookupString(17290),
					(string)TaskbarProgressCommand.LookupString(9390),
					(string)TaskbarProgressCommand.LookupString(17304)
				}
			});
			// The action parameter defaults to an empty string, which matches neither start nor
			// stop.
			TaskbarProgressCommand.SetDefaultValue(this.parameterDefinitions.Last<UBotParameterDefinition>(), "");
		}

		public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
		{
			// Returns before any parameter is read, so shared state stays as the previous call
			// left it.
			if (Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			try
			{
				TaskbarProgressCommand.maximum = Convert.ToDouble(parameters[(string)TaskbarProgressCommand.LookupString(17182)]);
				TaskbarProgressCommand.progressState = parameters[(string)TaskbarProgressCommand.LookupString(7832)];
				TaskbarProgressCommand.description = parameters[(string)TaskbarProgressCommand.LookupString(17264)];
				string text = parameters[(string)TaskbarProgressCommand.LookupString(7534)];
				// Maximum, state and description are stored before this branch, so a stop call
				// also applies its own state and description in the UpdateTaskbar below.
				if (text != (string)TaskbarProgressCommand.LookupString(17290))
				{
					if (text == (string)TaskbarProgressCommand.LookupString(9390))
					{
						TaskbarProgressCommand.isRunning = false;
						this.UpdateTaskbar();
					}
				}
				else
				{
					this.studio = studio;
					this.arguments = parameters;
					TaskbarProgressCommand.isRunning = true;
					// Creates a fresh TaskbarItemInfo before the thread starts, so UpdateTaskbar
					// has an object to write to.
					this.ResetTaskbarItem();
					// A new thread starts on every start call and takes over from the one already
					// running, which leaves its loop. It is a background thread, so a script that
					// ends without a stop does not keep the process alive.
					TaskbarProgressCommand.monitorThread = new Thread(new ThreadStart(this.RunMonitor)) { IsBackground = true };
					TaskbarProgressCommand.monitorThread.Start();
				}
			}
			catch (Exception ex)
			{
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		/// <summary>
		/// Polls every 500 ms while isRunning is true and no later start call has replaced this
		/// thread. Any exception inside one pass, including a missing variable or a non-numeric
		/// value, is swallowed, so the loop keeps polling rather than dying.
		/// </summary>
		private void MonitorProgress()
		{
			this.ResetTaskbarItem();
			// Also ends when a newer start call has replaced monitorThread, so only the latest
			// loop writes progress.
			while (TaskbarProgressCommand.isRunning && TaskbarProgressCommand.monitorThread == Thread.CurrentThread)
			{
				try
				{
					double current = TaskbarProgressCommand.ParseDouble(TaskbarProgressCommand.GetStudioVariable(this.studio, this.arguments[(string)TaskbarProgressCommand.LookupString(17168)]));
					// With the variable at 45 and maximum 200, percent is 22.5 and progressValue
					// becomes 0.225. A zero maximum gives infinity for a positive value, which
					// stops the loop, and NaN for zero, which keeps it polling.
					double percent = current * 100.0 / TaskbarProgressCommand.maximum;
					// Sets the flag but still pushes this last value to the taskbar; the loop
					// exits on its next check.
					if (percent > 99.0)
					{
						TaskbarProgressCommand.isRunning = false;
					}
					TaskbarProgressCommand.progressValue = percent / 100.0;
					this.UpdateTaskbar();
				}
				catch
				{
				}
				Thread.Sleep(500);
			}
		}

		/// <summary>
		/// Dispatcher.Invoke blocks the monitor thread until the UI thread has replaced the item,
		/// then the method runs again there and takes the first branch.
		/// </summary>
		private void ResetTaskbarItem()
		{
			if (Application.Current.Dispatcher.CheckAccess())
			{
				Application.Current.MainWindow.TaskbarItemInfo = new TaskbarItemInfo();
			}
			else
			{
			    Application.Current.Dispatcher.Invoke(() => this.ResetTaskbarItem());
			}
		}

		private void UpdateTaskbar()
		{
			// Read once per call; when marshalled, the re-invoked call reads it again on the UI
			// thread.
			string value = (string)TaskbarProgressCommand.progressState;
			if (Application.Current.Dispatcher.CheckAccess())
			{
				// A state string that matches none of the five options leaves ProgressState as it
				// was, but value and description are still written.
				if (value == (string)TaskbarProgressCommand.LookupString(7960))
				{
					Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
				}
				else if (value == (string)TaskbarProgressCommand.LookupString(17234))
				{
					Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Indeterminate;
				}
				else if (value == (string)TaskbarProgressCommand.LookupString(10510))
				{
					Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
				}
				else if (value == (string)TaskbarProgressCommand.LookupString(17218))
				{
					Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Paused;
				}
				else if (value == (string)TaskbarProgressCommand.LookupString(2532))
				{
					Application.Current.MainWindow.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Error;
				}
				// Assumes TaskbarItemInfo is not null; a stop before any start throws here, and
				// Execute's catch reports it.
				Application.Current.MainWindow.TaskbarItemInfo.ProgressValue = TaskbarProgressCommand.progressValue;
				Application.Current.MainWindow.TaskbarItemInfo.Description = (string)TaskbarProgressCommand.description;
			}
			else
			{
			    // Synchronous, so the caller waits until the UI thread has applied the update.
			    Application.Current.Dispatcher.Invoke(() => UpdateTaskbar());
			}
		}

		/// <summary>
		/// Because MonitorProgress swallows errors inside each pass, only failures from its initial
		/// reset reach these handlers. They are rethrown as plain exceptions that carry only the
		/// original message.
		/// </summary>
		private void RunMonitor()
		{
			try
			{
				this.MonitorProgress();
			}
			catch (ThreadAbortException ex)
			{
				throw new Exception((string)TaskbarProgressCommand.GetExceptionMessage(ex));
			}
			catch (Exception ex2)
			{
				throw new Exception((string)TaskbarProgressCommand.GetExceptionMessage(ex2));
			}
		}

		/// <summary>
		/// Runs once per type, before the first instance, so the shared flags and values start
		/// cleared whatever later calls do.
		/// </summary>
		static TaskbarProgressCommand()
		{
			TaskbarProgressCommand.isRunning = false;
			TaskbarProgressCommand.progressState = "";
			TaskbarProgressCommand.description = "";
			TaskbarProgressCommand.InitializeHooks();
			TaskbarProgressCommand.InitializeHost();
			TaskbarProgressCommand.progressValue = 0.0;
			TaskbarProgressCommand.maximum = 0.0;
		}
		public string Category
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// GetInterface returns null when the runtime type lacks the named interface, which
				// selects the first of the two suffixes appended to the category prefix.
				return (string)TaskbarProgressCommand.ConcatStrings(TaskbarProgressCommand.LookupString(9240), TaskbarProgressCommand.TypesEqual(TaskbarProgressCommand.GetObjectType(this).GetInterface((string)TaskbarProgressCommand.LookupString(7318), false), null) ? TaskbarProgressCommand.LookupString(7372) : TaskbarProgressCommand.LookupString(7348));
			}
		}

		public string CommandName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)TaskbarProgressCommand.LookupString(17332);
			}
		}

		public string FunctionName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)TaskbarProgressCommand.LookupString(17368);
			}
		}
		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public object GetReturnValue()
		{
			// Always the empty string set in the constructor; nothing shown assigns it again.
			return this.returnValue;
		}

		public bool IsContainer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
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

		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public UBotType GetTargetKind()
		{
			// Checks table before list, so a type name containing both substrings yields
			// UBotTable; any other name yields String.
			string typeName = (string)TaskbarProgressCommand.GetMemberName(this.returnValue.GetType());
			if (typeName.Contains((string)TaskbarProgressCommand.LookupString(7500)))
			{
				return UBotType.UBotTable;
			}
			if (typeName.Contains((string)TaskbarProgressCommand.LookupString(7522)))
			{
				return UBotType.UBotList;
			}
			return UBotType.String;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeHost()
		{
			Startup.Bootstrapper.Initialize();
		}

		/// <summary>
		/// Returns object, so every caller casts the result to string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookupString(int a)
		{
			return StringResources.StringTable.Get(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDefaultValue(object a, object b)
		{
			((UBotParameterDefinition)a).DefaultValue = b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetStudioVariable(object a, object b)
		{
			return ((IUBotStudio)a).GetVariable((string)b);
		}

		/// <summary>
		/// A null string converts to 0; text that is not a number throws FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double ParseDouble(object a)
		{
			return Convert.ToDouble((string)a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SleepMilliseconds(int a)
		{
			Thread.Sleep(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentApplication()
		{
			return Application.Current;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDispatcher(object a)
		{
			return ((DispatcherObject)a).Dispatcher;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool HasDispatcherAccess(object a)
		{
			return ((Dispatcher)a).CheckAccess();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMainWindow(object a)
		{
			return ((Application)a).MainWindow;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTaskbarItemInfo(object a, object b)
		{
			((Window)a).TaskbarItemInfo = (TaskbarItemInfo)b;
		}

		/// <summary>
		/// Runs the action synchronously on the dispatcher's thread.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InvokeOnDispatcher(object a, object b)
		{
			((Dispatcher)a).Invoke((Action)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTaskbarItemInfo(object a)
		{
			return ((Window)a).TaskbarItemInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTaskbarDescription(object a, object b)
		{
			((TaskbarItemInfo)a).Description = (string)b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringEquals(object a, object b)
		{
			return (string)a == (string)b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetProgressState(object a, TaskbarItemProgressState b)
		{
			((TaskbarItemInfo)a).ProgressState = b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetProgressValue(object a, double b)
		{
			((TaskbarItemInfo)a).ProgressValue = b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetObjectType(object a)
		{
			return a.GetType();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool TypesEqual(Type a, Type b)
		{
			return a == b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object a, object b)
		{
			return string.Concat((string)a, (string)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMemberName(object a)
		{
			return ((MemberInfo)a).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringContains(object a, object b)
		{
			return ((string)a).Contains((string)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeHooks()
		{
			Bootstrap.ModuleInitializer.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExceptionMessage(object a)
		{
			return ((Exception)a).Message;
		}

		private object returnValue;

		/// <summary>
		/// Set only on a start call and read by the monitor thread to fetch the watched variable.
		/// </summary>
		public object studio;

		public Dictionary<string, string> arguments;

		/// <summary>
		/// Written by Execute and the monitor thread; clearing it ends the current loop at its next
		/// check.
		/// </summary>
		private static bool isRunning;

		/// <summary>
		/// The thread started by the latest start call; an older monitor loop ends once it sees
		/// another thread here.
		/// </summary>
		private static Thread monitorThread;

		private static object progressState;

		private static object description;

		private static double progressValue;

		/// <summary>
		/// Divisor for the percentage, taken from the second parameter on every Execute call,
		/// including stop.
		/// </summary>
		private static double maximum;

		private readonly List<UBotParameterDefinition> parameterDefinitions;
	}
}
