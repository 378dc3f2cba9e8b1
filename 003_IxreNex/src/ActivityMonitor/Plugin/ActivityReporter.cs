/*
 * Implements a UBot command that, when run, starts one of two background reporters, each writing a
 * count of seconds into a Studio variable named by an argument. One reporter is a thread that
 * checks once per second whether the foreground window's title differs from this program's own
 * title and counts the consecutive seconds it does, resetting to zero on a match. The other is a
 * one-second DispatcherTimer that reports the seconds since the last user input, taken from
 * GetLastInputInfo. Both read the static Studio and the Arguments that Execute stores, so Execute
 * has to run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using UBotPlugin;

namespace ActivityMonitor.Plugin
{
	internal partial class ActivityReporter : IUBotCommand
	{
		/// <summary>
		/// Mirrors the Win32 LASTINPUTINFO layout; Size has to hold the struct's byte size before
		/// each GetLastInputInfo call.
		/// </summary>
		public struct LastInputInfo
		{
			[MarshalAs(UnmanagedType.U4)]
			public int Size;

			[MarshalAs(UnmanagedType.U4)]
			public int LastInputTime;
		}

		/// <summary>
		/// Created empty in the constructor; GetValueType classifies the command by this list's
		/// runtime type name.
		/// </summary>
		private List<string> _children;

		/// <summary>
		/// Static, so it is shared by every instance: the static constructor sets it to true, and
		/// each Execute overwrites it with the parsed argument.
		/// </summary>
		private static bool _keepRunning;

		/// <summary>
		/// Static, so all running reporters write through the studio passed to the most recent
		/// Execute.
		/// </summary>
		public static object Studio;

		public Dictionary<string, string> Arguments;

		private int _idleSeconds;

		/// <summary>
		/// Counts consecutive polls in which the foreground title differed from the own title.
		/// </summary>
		private long _secondsAway;

		private LastInputInfo _lastInputInfo;

		private readonly List<UBotParameterDefinition> _parameters;

		/// <summary>
		/// GetInterface returns null when the runtime type lacks the named interface, which picks
		/// the first suffix.
		/// </summary>
		public string Category => (string)ConcatStrings(LookupString(7254), AreTypesEqual(GetObjectType(this).GetInterface((string)LookupString(7318)), null) ? LookupString(7372) : LookupString(7348));

		public string CommandName => (string)LookupString(8572);

		public string FunctionName => (string)LookupString(8610);

		public object GetChildren()
		{
			return _children;
		}

		public bool IsContainer => false;

		public IEnumerable<UBotParameterDefinition> ParameterDefinitions => _parameters;

		public UBotVersion UBotVersion => UBotVersion.Standard;

		public UBotType GetValueType()
		{
			// The Name of List<string> is its simple generic name, so the checks below match
			// substrings of that name, and String is the fallback.
			string text = (string)GetTypeName(_children.GetType());
			if (ContainsText(text, LookupString(7500)))
			{
				return UBotType.UBotTable;
			}
			if (ContainsText(text, LookupString(7522)))
			{
				return UBotType.UBotList;
			}
			return UBotType.String;
		}

		public ActivityReporter()
		{
			InitializeRuntime();
			_children = new List<string>();
			_parameters = new List<UBotParameterDefinition>();
			global::Startup.Bootstrapper.InitializeInstance(this);
			// Parameters are added in this order: mode, output variable, keep-running flag. Each
			// option list defaults to its first entry.
			UBotParameterDefinition uBotParameterDefinition = new UBotParameterDefinition((string)LookupString(8498), UBotType.String);
			uBotParameterDefinition.Options = new string[2]
			{
				(string)LookupString(8514),
				(string)LookupString(8534)
			};
			SetDefaultValue(uBotParameterDefinition, LookupString(8514));
			_parameters.Add(uBotParameterDefinition);
			_parameters.Add(new UBotParameterDefinition((string)LookupString(8550), UBotType.UBotVariable));
			// Execute passes this parameter's value to bool.Parse, so any option that cannot be
			// parsed as a boolean makes Execute throw; the catch there reports it.
			uBotParameterDefinition = new UBotParameterDefinition((string)LookupString(7112), UBotType.String);
			uBotParameterDefinition.Options = new string[2]
			{
				(string)LookupString(7086),
				(string)LookupString(7098)
			};
			SetDefaultValue(uBotParameterDefinition, LookupString(7086));
			_parameters.Add(uBotParameterDefinition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Execute(IUBotStudio studio, Dictionary<string, string> arguments)
		{
			// Returns before reading any arguments when the guard returns true.
			if (Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			try
			{
				Studio = studio;
				Arguments = arguments;
				// A missing key throws KeyNotFoundException, which the catch below reports.
				string text = arguments[(string)LookupString(8498)];
				_keepRunning = bool.Parse(arguments[(string)LookupString(7112)]);
				// The first mode option starts window tracking; any other value starts the
				// idle-time timer.
				if (text == (string)LookupString(8514))
				{
					Thread thread = new Thread(TrackActiveWindow);
					thread.Start();
					return;
				}
				// A DispatcherTimer ticks on the dispatcher of the thread that created it, so
				// OnTimerTick fires only if that thread runs a dispatcher.
				DispatcherTimer dispatcherTimer = new DispatcherTimer();
				dispatcherTimer.Tick += OnTimerTick;
				dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
				dispatcherTimer.Start();
			}
			catch (Exception ex)
			{
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		[DllImport("user32.dll")]
		private static extern IntPtr GetForegroundWindow();

		[DllImport("user32.dll")]
		private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetActiveWindowTitle()
		{
			IntPtr foregroundWindow = GetForegroundWindow();
			StringBuilder stringBuilder = new StringBuilder(256);
			// The title is cut at 256 characters; an empty title or a failed call gives null.
			if (GetWindowText(foregroundWindow, stringBuilder, 256) > 0)
			{
				return stringBuilder.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TrackActiveWindow()
		{
			// A do-while, so even with _keepRunning false one measurement is written after a
			// one-second pause.
			do
			{
				Pause(1000);
				string ownTitle;
				// A title stored by SetTitleCommand takes priority over the process's main-window
				// title.
				if (!AreEqual(WindowTitleCommands.SetTitleCommand.Title, ""))
				{
					ownTitle = (string)WindowTitleCommands.SetTitleCommand.Title;
				}
				else
				{
					StringBuilder stringBuilder = new StringBuilder(256);
					IntPtr mainWindowHandle = GetMainWindowHandle(GetCurrentProcess());
					GetWindowText(mainWindowHandle, stringBuilder, 256);
					ownTitle = stringBuilder.ToString();
				}
				string activeTitle = GetActiveWindowTitle();
				// For example, three differing polls write 1, 2, 3, and a matching poll then
				// writes 0. A null active title differs from any non-null own title, so it counts
				// as away.
				if (AreNotEqual(activeTitle, ownTitle))
				{
					_secondsAway++;
				}
				else
				{
					_secondsAway = 0L;
				}
				SetStudioVariable(Studio, Arguments[(string)LookupString(8550)], _secondsAway.ToString((IFormatProvider)GetInvariantCulture()));
			}
			while (_keepRunning);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OnTimerTick(object sender, EventArgs e)
		{
			ReportIdleTime();
		}

		[DllImport("user32.dll")]
		public static extern bool GetLastInputInfo(ref LastInputInfo info);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetIdleSeconds()
		{
			int num = 0;
			// The API needs Size reset before each call.
			_lastInputInfo.Size = Marshal.SizeOf(_lastInputInfo);
			_lastInputInfo.LastInputTime = 0;
			if (GetLastInputInfo(ref _lastInputInfo))
			{
				// Both values are millisecond tick counts: with a tick of 125000 and a last input
				// at 118500, the difference is 6500 ms, and the integer division below returns 6
				// seconds.
				num = GetTickCount() - _lastInputInfo.LastInputTime;
			}
			if (num == 0)
			{
				return 0;
			}
			return num / 1000;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportIdleTime()
		{
			// Stored in the field, then written as an invariant-culture string so the digits do
			// not depend on the user's locale.
			_idleSeconds = GetIdleSeconds();
			SetStudioVariable(Studio, Arguments[(string)LookupString(8550)], _idleSeconds.ToString((IFormatProvider)GetInvariantCulture()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ActivityReporter()
		{
			RunCleanup();
			InitializeRuntime();
			_keepRunning = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			Startup.Bootstrapper.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookupString(int id)
		{
			return StringResources.StringTable.Get(id);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDefaultValue(object definition, object value)
		{
			((UBotParameterDefinition)definition).DefaultValue = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Pause(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreEqual(object left, object right)
		{
			// Compares with string equality; an argument that is not a string throws
			// InvalidCastException.
			return (string)left == (string)right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentProcess()
		{
			return Process.GetCurrentProcess();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static IntPtr GetMainWindowHandle(object process)
		{
			return ((Process)process).MainWindowHandle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreNotEqual(object left, object right)
		{
			return (string)left != (string)right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInvariantCulture()
		{
			return CultureInfo.InvariantCulture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetStudioVariable(object studio, object name, object value)
		{
			((IUBotStudio)studio).SetVariable((string)name, (string)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetTickCount()
		{
			return Environment.TickCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetObjectType(object value)
		{
			return value.GetType();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreTypesEqual(Type left, Type right)
		{
			return left == right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTypeName(object member)
		{
			// Returns the simple type name, without its namespace.
			return ((MemberInfo)member).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ContainsText(object text, object part)
		{
			return ((string)text).Contains((string)part);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RunCleanup()
		{
			Bootstrap.ModuleInitializer.Initialize();
		}
	}
}
