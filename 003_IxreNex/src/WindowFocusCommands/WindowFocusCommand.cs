/*
 * Finds a top-level window by its title and closes it, either once or repeatedly on a timer, as a
 * UBot Studio command. Execute reads four parameters that the constructor registers. It then
 * checks activation and whether it runs inside the studio process. After that it either calls
 * CloseWindowByTitle directly or starts a Windows Forms timer whose tick handler repeats that
 * call. CloseWindowByTitle relies on FindTargetWindow, which tries several window-search
 * strategies in turn. Display text and parameter names come from a string table through
 * LookupString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using UBotPlugin;

namespace WindowFocusCommands
{
	internal class WindowFocusCommand : IUBotCommand
	{
		/// <summary>
		/// Value returned by ReadValue; set to an empty string in the constructor, so
		/// ResolveValueType reports String unless it is replaced.
		/// </summary>
		private object returnValue;
		/// <summary>
		/// Holds the current polling timer typed as object; each call to StartPollingTimer assigns
		/// a new one.
		/// </summary>
		private object timer;

		/// <summary>
		/// Built once in the constructor; Execute reads values by the same looked-up names.
		/// </summary>
		private readonly List<UBotParameterDefinition> parameters;

		public string Category
		{
			get
			{
				// Appends one of two suffixes depending on whether this type implements the
				// interface named by LookupString(7318).
				return LookupString(7254) + (this.GetType().GetInterface(LookupString(7318)) == null ? LookupString(7372) : LookupString(7348));
			}
		}

		public string CommandName
		{
			get
			{
				return LookupString(7394);
			}
		}

		public string FunctionName
		{
			get
			{
				return LookupString(7446);
			}
		}

		public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameterValues)
		{
			if (Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			try
			{
				string windowTitle = parameterValues[LookupString(7134)];
				// An empty title shows an error box and stops before any timer or window search
				// starts.
				if (windowTitle == "")
				{
					MessageBox.Show(LookupString(7188), LookupString(2532), MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
				// bool.Parse accepts only True or False, case-insensitive; other text throws and
				// lands in the catch block.
				bool useTimer = bool.Parse(parameterValues[LookupString(7112)]);
				bool allowInStudio = bool.Parse(parameterValues[LookupString(7058)]);
				// When the flag is false and the lowercased current process name equals the
				// looked-up name, the command does nothing.
				if (!allowInStudio && Process.GetCurrentProcess().ProcessName.ToLower() == LookupString(7228))
				{
					return;
				}
				// The parameter is in seconds: 5 becomes 5000 ms and is raised to the 15000 ms
				// floor, while 30 stays 30000 ms.
				int interval = int.Parse(parameterValues[LookupString(6928)]) * 1000;
				if (interval < 15000)
				{
					interval = 15000;
				}
				if (useTimer)
				{
					// The timer keeps firing after Execute returns, and each tick searches for the
					// window again.
					this.StartPollingTimer(interval, windowTitle);
				}
				else
				{
					CloseWindowByTitle(windowTitle);
				}
			}
			catch (Exception ex)
			{
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		[DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
		public static extern int SetForegroundWindow(int hWnd);

		[DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
		private static extern IntPtr FindWindowByName([MarshalAs(UnmanagedType.LPStr)] string className, [MarshalAs(UnmanagedType.LPStr)] string windowName);

		[DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
		private static extern IntPtr FindWindowByCaption(IntPtr className, [MarshalAs(UnmanagedType.LPStr)] string windowName);

		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", EntryPoint = "CloseWindow")]
		private static extern bool CloseWindow(IntPtr hWnd);

		/// <summary>
		/// Registers four parameters; the second and third offer the same two choices but have
		/// different defaults.
		/// </summary>
		public WindowFocusCommand()
		{
			this.returnValue = "";
			this.parameters = new List<UBotParameterDefinition>();
			this.parameters.Add(new UBotParameterDefinition(LookupString(6928), UBotType.String)
			{
				Options = new string[]
				{
					LookupString(6968),
					LookupString(6976),
					LookupString(6984),
					LookupString(6992),
					LookupString(7000),
					LookupString(7008),
					LookupString(7018),
					LookupString(7028),
					LookupString(7038),
					LookupString(7048)
				},
				DefaultValue = LookupString(7000)
			});
			this.parameters.Add(new UBotParameterDefinition(LookupString(7058), UBotType.String)
			{
				Options = new string[]
				{
					LookupString(7086),
					LookupString(7098)
				},
				DefaultValue = LookupString(7098)
			});
			this.parameters.Add(new UBotParameterDefinition(LookupString(7112), UBotType.String)
			{
				Options = new string[]
				{
					LookupString(7086),
					LookupString(7098)
				},
				DefaultValue = LookupString(7086)
			});
			// The title parameter includes an empty option, which Execute rejects.
			this.parameters.Add(new UBotParameterDefinition(LookupString(7134), UBotType.String)
			{
				Options = new string[]
				{
					"",
					LookupString(7162)
				},
				DefaultValue = LookupString(7162)
			});
		}

		public object ReadValue()
		{
			return this.returnValue;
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
				return this.parameters;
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
		/// Picks a type by substring match on the runtime type name of returnValue, checking the
		/// table name before the list name.
		/// </summary>
		public UBotType ResolveValueType()
		{
			string typeName = this.returnValue.GetType().Name;
			if (typeName.Contains(LookupString(7500)))
			{
				return UBotType.UBotTable;
			}
			if (typeName.Contains(LookupString(7522)))
			{
				return UBotType.UBotList;
			}
			return UBotType.String;
		}

		/// <summary>
		/// A TitleTimerState captures the title so the tick handler can call the static
		/// CloseWindowByTitle.
		/// </summary>
		public void StartPollingTimer(int interval, string windowTitle)
		{
			TitleTimerState state = new TitleTimerState();
			state.dialogTitle = windowTitle;
			this.timer = new System.Windows.Forms.Timer();
			((System.Windows.Forms.Timer)this.timer).Tick += state.OnTimerTick;
			((System.Windows.Forms.Timer)this.timer).Interval = interval;
			((System.Windows.Forms.Timer)this.timer).Start();
		}

		/// <summary>
		/// Brings the window to the foreground, then sends message 16 (WM_CLOSE), which asks the
		/// window to close. Nothing happens if no handle is found.
		/// </summary>
		private static void CloseWindowByTitle(object windowTitle)
		{
			IntPtr handle = FindTargetWindow(windowTitle);
			if (handle != IntPtr.Zero)
			{
				SetForegroundWindow((int)handle);
				SendMessage(handle, 16u, IntPtr.Zero, IntPtr.Zero);
			}
		}

		private sealed class TitleTimerState
		{
			public string dialogTitle;

			internal void OnTimerTick(object sender, EventArgs e)
			{
				CloseWindowByTitle(this.dialogTitle);
			}
		}

		/// <summary>
		/// Each fallback runs only while the handle is still zero, so the first nonzero result is
		/// the one returned.
		/// </summary>
		public static IntPtr FindTargetWindow(object windowTitle)
		{
			ProcessTitleMatcher matcher = new ProcessTitleMatcher();
			matcher.dialogTitle = (string)windowTitle;
			// Both FindWindow wrappers pass no class name, so only the title is matched.
			IntPtr handle = FindWindowByName(null, matcher.dialogTitle);
			if (handle == IntPtr.Zero)
			{
				handle = FindWindowByCaption(IntPtr.Zero, matcher.dialogTitle);
			}
			if (handle == IntPtr.Zero)
			{
				// Compares each process's main window title exactly and takes the first match.
				Process process = Process.GetProcesses().FirstOrDefault(matcher.MatchesProcessTitle);
				if (process != null)
				{
					handle = process.MainWindowHandle;
				}
			}
			if (handle == IntPtr.Zero)
			{
				// Falls back to the WindowTextNative wrapper. If it finds a window, its children
				// are enumerated through ReadWindowText, but the top-level handle is what gets
				// returned.
				WindowText.WindowTextNative.WindowEnumProc enumProc = new WindowText.WindowTextNative.WindowEnumProc(WindowText.WindowTextNative.ReadWindowText);
				handle = new IntPtr(WindowText.WindowTextNative.FindWindow(null, matcher.dialogTitle));
				if ((int)handle != 0)
				{
					WindowText.WindowTextNative.EnumChildWindows((int)handle, enumProc, 0);
				}
			}
			return handle;
		}

		private sealed class ProcessTitleMatcher
		{
			public string dialogTitle;

			internal bool MatchesProcessTitle(Process process)
			{
				// Processes without a main window have an empty title, so they never match a
				// nonempty title.
				return process.MainWindowTitle == this.dialogTitle;
			}
		}

		/// <summary>
		/// Maps a numeric id to text through StringResources.StringTable.
		/// </summary>
		internal static string LookupString(int id)
		{
			return StringResources.StringTable.Get(id);
		}
	}
}
