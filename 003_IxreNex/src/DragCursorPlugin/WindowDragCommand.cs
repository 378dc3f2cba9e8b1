/*
 * Lets the user drag the host WPF main window by holding the left mouse button anywhere on it for
 * a chosen delay. Execute stores the delay text and posts AttachMouseHandlers to the UI
 * dispatcher, which hooks preview mouse-down and mouse-up on the main window. A left press creates
 * a Windows Forms timer set to that delay. Its tick posts BeginWindowDrag, which stops the timer,
 * shows the move cursor and starts Window.DragMove. The static isDragging flag links the handlers:
 * mouse-up clears it after sending a down/up pair through MouseInput and restoring the arrow
 * cursor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using UBotPlugin;

namespace DragCursorPlugin
{
	internal partial class WindowDragCommand : IUBotCommand
	{
		/// <summary>
		/// Set to an empty string by the constructor and never reassigned here, so GetPayloadKind
		/// inspects a string unless other code replaces it.
		/// </summary>
		private object payload;

		/// <summary>
		/// Static, so the value from the latest Execute applies to every instance. Each new timer
		/// parses it as its interval in milliseconds.
		/// </summary>
		private static object intervalText;

		/// <summary>
		/// Holds only the newest timer. It stays null until the first left press, so the first
		/// StopTimer call on it throws and is caught.
		/// </summary>
		private object dragTimer;

		/// <summary>
		/// Static and shared by all instances. It is set just before DragMove and cleared only by a
		/// mouse-up, so presses are ignored until that mouse-up arrives.
		/// </summary>
		private static bool isDragging;

		private readonly List<UBotParameterDefinition> parameterDefinitions;

		public string Category
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Joins a table string with one of two others, chosen by whether the runtime type
				// implements an interface named by another table entry. AreTypesEqual against null
				// is true when GetInterface finds nothing.
				return (string)ConcatStrings(LookUpString(7254), AreTypesEqual(GetRuntimeType(this).GetInterface((string)LookUpString(7318)), null) ? LookUpString(7372) : LookUpString(7348));
			}
		}

		public string CommandName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)LookUpString(8158);
			}
		}

		public string FunctionName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return (string)LookUpString(8194);
			}
		}

		public bool IsContainer
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		public IEnumerable<UBotParameterDefinition> ParameterDefinitions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return parameterDefinitions;
			}
		}

		public UBotVersion UBotVersion
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return UBotVersion.Standard;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public object GetPayload()
		{
			return payload;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public UBotType GetPayloadKind()
		{
			// GetMemberName gives the type's short name without its namespace. The list test runs
			// first, so a name containing both substrings is reported as a list. Any other name
			// falls back to String, and a null payload would throw here.
			string text = (string)GetMemberName(payload.GetType());
			if (StringContains(text, LookUpString(7500)))
			{
				return UBotType.UBotList;
			}
			if (StringContains(text, LookUpString(7522)))
			{
				return UBotType.UBotVariable;
			}
			return UBotType.String;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void InitializeTimer()
		{
			// Each left press makes a new timer and overwrites the field. The timer it replaces
			// was stopped but keeps its tick handler.
			dragTimer = new System.Windows.Forms.Timer();
			AddTickHandler(dragTimer, new EventHandler(OnTimerTick));
			// int.Parse throws on text that is not an integer, and the Windows Forms timer rejects
			// intervals of zero or less. With an interval of 500, holding the button for 500 ms
			// starts the drag.
			SetTimerInterval(dragTimer, ParseInt(intervalText));
			StartTimer(dragTimer);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnTimerTick(object sender, EventArgs e)
		{
			// The Windows Forms timer ticks on the UI thread. The drag is posted as a separate
			// dispatcher operation instead of running inside this tick handler.
			BeginInvokeOnDispatcher(GetDispatcher(GetApplication()), new Action(BeginWindowDrag), new object[0]);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
		{
			// When this check returns true the command does nothing, and no handlers are attached.
			if (Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			try
			{
				// Handlers are attached only when the lowercased current process name differs from
				// the table entry.
				if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower() != StringResources.StringTable.Get(7228))
				{
					// The key is the same table entry the constructor uses as the parameter name,
					// so the selected option is read back here.
					intervalText = parameters[StringResources.StringTable.Get(8030)];
					System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(AttachMouseHandlers), new object[0]);
				}
			}
			catch (Exception ex)
			{
				// Covers a missing key in parameters and any failure from the process check. The
				// handler attachment itself runs later on the dispatcher, outside this try.
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static WindowDragCommand()
		{
			// Both initializers run before the first string lookup in this constructor.
			RunModuleInitializer();
			ResetHelperState();
			// This static default matches the parameter's default in the instance constructor, so a
			// drag started before any Execute uses the same interval.
			intervalText = LookUpString(7038);
			// Explicitly reset so no instance starts in drag mode.
			isDragging = false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public WindowDragCommand()
		{
			// Called in both constructors, so Startup.Bootstrapper.Initialize runs for the type
			// and again for each instance.
			ResetHelperState();
			payload = "";
			parameterDefinitions = new List<UBotParameterDefinition>();
			global::Startup.Bootstrapper.InitializeInstance(this);
			// A single string parameter whose eight options come from the string table. Its
			// default is the same entry the static constructor gives intervalText.
			UBotParameterDefinition intervalDefinition = new UBotParameterDefinition((string)LookUpString(8030), UBotType.String);
			intervalDefinition.Options = new string[]
			{
				(string)LookUpString(8078),
				(string)LookUpString(7038),
				(string)LookUpString(8088),
				(string)LookUpString(8098),
				(string)LookUpString(8110),
				(string)LookUpString(8122),
				(string)LookUpString(8134),
				(string)LookUpString(8146)
			};
			SetDefaultValue(intervalDefinition, LookUpString(7038));
			parameterDefinitions.Add(intervalDefinition);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AttachMouseHandlers()
		{
			// A repeated Execute attaches the handlers again, so the earlier pair is removed first
			// and the window keeps one pair.
			((UIElement)GetMainWindow(GetApplication())).PreviewMouseDown -= OnPreviewMouseDown;
			((UIElement)GetMainWindow(GetApplication())).PreviewMouseUp -= OnPreviewMouseUp;
			// Each Execute call posts a new attach, and the removals above keep the count at one
			// pair per instance.
			AddPreviewMouseDownHandler(GetMainWindow(GetApplication()), new MouseButtonEventHandler(OnPreviewMouseDown));
			AddPreviewMouseUpHandler(GetMainWindow(GetApplication()), new MouseButtonEventHandler(OnPreviewMouseUp));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// A press during an active drag must not arm a new timer, or a second drag would
				// start inside the first. DragMove works only with the left button, so other
				// buttons arm no timer either.
				if (isDragging || e.ChangedButton != MouseButton.Left)
				{
					// Returning inside try leaves the whole method, so InitializeTimer below is
					// skipped.
					return;
				}
				// Stops a pending timer so that pressing again before it fires restarts the
				// countdown. On the first press dragTimer is null, so this throws, the empty catch
				// absorbs it, and the timer is still created.
				StopTimer(dragTimer);
			}
			catch
			{
			}
			// Reached after a stop or after the caught exception, so every accepted left press
			// arms exactly one fresh timer.
			InitializeTimer();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (isDragging)
				{
					// Runs on the UI thread, so this sequence blocks input for about 150 ms. The
					// down/up pair goes through MouseInput between the pauses.
					SleepMilliseconds(50);
					ApplyCursor(MouseInput.CursorKind.down);
					SleepMilliseconds(50);
					ApplyCursor(MouseInput.CursorKind.up);
					SleepMilliseconds(50);
					isDragging = false;
				}
				// Also runs when no drag began, so a release before the delay cancels the pending
				// drag.
				StopTimer(dragTimer);
			}
			catch
			{
			}
			try
			{
				// Undoes the SizeAll cursor set in BeginWindowDrag. It is harmless when no drag
				// took place.
				SetCursor(GetMainWindow(GetApplication()), GetArrowCursor());
			}
			catch
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void BeginWindowDrag()
		{
			try
			{
				// Stopping first makes the repeating timer start at most one drag per press.
				StopTimer(dragTimer);
			}
			catch
			{
			}
			try
			{
				SetCursor(GetMainWindow(GetApplication()), GetSizeAllCursor());
			}
			catch
			{
			}
			// Set before DragMove, which needs the left button still held, so the mouse-up handler
			// sees the flag whether DragMove has returned or not.
			isDragging = true;
			DragWindowMove(GetMainWindow(GetApplication()));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ResetHelperState()
		{
			Startup.Bootstrapper.Initialize();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object LookUpString(int id)
		{
			return StringResources.StringTable.Get(id);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetDefaultValue(object definition, object value)
		{
			((UBotParameterDefinition)definition).DefaultValue = value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddTickHandler(object timer, object handler)
		{
			((System.Windows.Forms.Timer)timer).Tick += (EventHandler)handler;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ParseInt(object text)
		{
			return int.Parse((string)text);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTimerInterval(object timer, int interval)
		{
			((System.Windows.Forms.Timer)timer).Interval = interval;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void StartTimer(object timer)
		{
			((System.Windows.Forms.Timer)timer).Start();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetApplication()
		{
			// May be null outside a WPF application. Every caller casts it without checking.
			return System.Windows.Application.Current;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDispatcher(object owner)
		{
			return ((DispatcherObject)owner).Dispatcher;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object BeginInvokeOnDispatcher(object dispatcher, object method, object args)
		{
			return ((System.Windows.Threading.Dispatcher)dispatcher).BeginInvoke((System.Delegate)method, (object[])args);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Type GetRuntimeType(object instance)
		{
			return instance.GetType();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AreTypesEqual(Type left, Type right)
		{
			// Uses Type equality, so comparing against null is a plain null test.
			return left == right;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMemberName(object member)
		{
			return ((MemberInfo)member).Name;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringContains(object text, object value)
		{
			return ((string)text).Contains((string)value);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RunModuleInitializer()
		{
			Bootstrap.ModuleInitializer.Initialize();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetMainWindow(object application)
		{
			return ((System.Windows.Application)application).MainWindow;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddPreviewMouseDownHandler(object element, object handler)
		{
			((UIElement)element).PreviewMouseDown += (MouseButtonEventHandler)handler;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddPreviewMouseUpHandler(object element, object handler)
		{
			((UIElement)element).PreviewMouseUp += (MouseButtonEventHandler)handler;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void StopTimer(object timer)
		{
			((System.Windows.Forms.Timer)timer).Stop();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SleepMilliseconds(int milliseconds)
		{
			System.Threading.Thread.Sleep(milliseconds);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ApplyCursor(MouseInput.CursorKind kind)
		{
			// Forwards the kind to MouseInput.MouseButton.Send. The mouse-up handler sends down
			// and then up.
			MouseInput.MouseButton.Send(kind);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetArrowCursor()
		{
			return System.Windows.Input.Cursors.Arrow;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCursor(object element, object cursor)
		{
			((FrameworkElement)element).Cursor = (System.Windows.Input.Cursor)cursor;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSizeAllCursor()
		{
			return System.Windows.Input.Cursors.SizeAll;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DragWindowMove(object window)
		{
			((System.Windows.Window)window).DragMove();
		}
	}
}
