/*
 * Defines a UBot command that copies its parameter values into fields and queues a tray
 * notification on the WPF dispatcher. The constructor builds the parameter definitions from
 * string-table text and hooks process exit so that tray icons held in TrayController and
 * BalloonTipCommand are hidden and disposed. Execute returns early when the activation check
 * warns, or when a run gate is false and the process name matches a table entry. Otherwise it
 * parses the values, swaps in table text for an empty or placeholder title and message, and hands
 * a memberwise copy to the dispatcher. ShowOnUiThread then passes that copy's fields to
 * TrayController.Configure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using App.TrayMinimizer;
using UBotPlugin;

namespace TrayNotifications
{
	/// <summary>
	/// Command that reads its settings in Execute and then queues the tray popup onto the WPF UI
	/// thread. One instance keeps the values from its latest call in fields, and ShowOnUiThread
	/// later reads them from a copy taken when the call was queued.
	/// </summary>
	internal class TrayNotificationCommand : IUBotCommand
	{
		/// <summary>
		/// PrepareRuntime runs before any string lookup below. The instance fields start empty,
		/// apart from duration, until Execute overwrites them.
		/// </summary>
		public TrayNotificationCommand()
		{
			TrayNotificationCommand.PrepareRuntime();
			this.returnValue = "";
			this.title = "";
			this.message = "";
			this.detail = "";
			this.iconSource = "";
			this.duration = 3.0;
			this.iconKind = "";
			this.clickAction = "";
			this.parameters = new List<UBotParameterDefinition>();
			// All ten definitions follow one pattern: a name from the string table,
			// UBotType.String, an options list and a default. The order they are added is the
			// order ParameterDefinitions returns.
			UBotParameterDefinition uBotParameterDefinition = new UBotParameterDefinition((string)TrayNotificationCommand.LookupText(9948), UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				(string)TrayNotificationCommand.LookupText(9978)
			};
			// The default is the placeholder text 10050. Execute treats a title equal to it like
			// an empty one and replaces it with text 11048.
			TrayNotificationCommand.SetDefaultValue(uBotParameterDefinition, TrayNotificationCommand.LookupText(10050));
			this.parameters.Add(uBotParameterDefinition);
			uBotParameterDefinition = new UBotParameterDefinition((string)TrayNotificationCommand.LookupText(10070), UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				(string)TrayNotificationCommand.LookupText(10098)
			};
			// The same placeholder default applies here. Execute replaces an empty or placeholder
			// message with text 11132.
			TrayNotificationCommand.SetDefaultValue(uBotParameterDefinition, TrayNotificationCommand.LookupText(10050));
			this.parameters.Add(uBotParameterDefinition);
			uBotParameterDefinition = new UBotParameterDefinition((string)TrayNotificationCommand.LookupText(10168), UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				(string)TrayNotificationCommand.LookupText(10186)
			};
			// Detail defaults to the empty string and Execute passes it through unchanged.
			TrayNotificationCommand.SetDefaultValue(uBotParameterDefinition, "");
			this.parameters.Add(uBotParameterDefinition);
			// This value is stored as a string, but Execute reads it with double.Parse under the
			// current culture. Text that is not a number throws a FormatException, which the catch
			// block reports, and no popup is queued.
			uBotParameterDefinition = new UBotParameterDefinition((string)TrayNotificationCommand.LookupText(10284), UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				(string)TrayNotificationCommand.LookupText(10322),
				(string)TrayNotificationCommand.LookupText(10328),
				(string)TrayNotificationCommand.LookupText(10334),
				(string)TrayNotificationCommand.LookupText(10340)
			};
			TrayNotificationCommand.SetDefaultValue(uBotParameterDefinition, TrayNotificationCommand.LookupText(10328));
			this.parameters.Add(uBotParameterDefinition);
			uBotParameterDefinition = new UBotParameterDefinition((string)TrayNotificationCommand.LookupText(10380), UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				(string)TrayNotificationCommand.LookupText(7960),
				(string)TrayNotificationCommand.LookupText(10420),
				(string)TrayNotificationCommand.LookupText(10432),
				(string)TrayNotificationCommand.LookupText(2532)
			};
			TrayNotificationCommand.SetDefaultValue(uBotParameterDefinition, TrayNotificationCommand.LookupText(10420));
			this.parameters.Add(uBotParameterDefinition);
			uBotParameterDefinition = new UBotParameterDefinition((string)TrayNotificationCommand.LookupText(10450), UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				(string)TrayNotificationCommand.LookupText(10494),
				(string)TrayNotificationCommand.LookupText(10510),
				(string)TrayNotificationCommand.LookupText(10526),
				(string)TrayNotificationCommand.LookupText(10546)
			};
			TrayNotificationCommand.SetDefaultValue(uBotParameterDefinition, TrayNotificationCommand.LookupText(10494));
			this.parameters.Add(uBotParameterDefinition);
			uBotParameterDefinition = new UBotParameterDefinition((string)TrayNotificationCommand.LookupText(10566), UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				(string)TrayNotificationCommand.LookupText(10626),
				(string)TrayNotificationCommand.LookupText(10760)
			};
			// This also defaults to the placeholder, but Execute passes the icon source on as-is
			// without substituting anything.
			TrayNotificationCommand.SetDefaultValue(uBotParameterDefinition, TrayNotificationCommand.LookupText(10050));
			this.parameters.Add(uBotParameterDefinition);
			// This parameter and the two after it go through bool.Parse in Execute. Their option
			// texts therefore have to be values bool.Parse accepts, or every run fails in the
			// catch block.
			uBotParameterDefinition = new UBotParameterDefinition((string)TrayNotificationCommand.LookupText(10900), UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				(string)TrayNotificationCommand.LookupText(7086),
				(string)TrayNotificationCommand.LookupText(7098)
			};
			TrayNotificationCommand.SetDefaultValue(uBotParameterDefinition, TrayNotificationCommand.LookupText(7098));
			this.parameters.Add(uBotParameterDefinition);
			uBotParameterDefinition = new UBotParameterDefinition((string)TrayNotificationCommand.LookupText(11006), UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				(string)TrayNotificationCommand.LookupText(7086),
				(string)TrayNotificationCommand.LookupText(7098)
			};
			TrayNotificationCommand.SetDefaultValue(uBotParameterDefinition, TrayNotificationCommand.LookupText(7098));
			this.parameters.Add(uBotParameterDefinition);
			uBotParameterDefinition = new UBotParameterDefinition((string)TrayNotificationCommand.LookupText(7058), UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				(string)TrayNotificationCommand.LookupText(7086),
				(string)TrayNotificationCommand.LookupText(7098)
			};
			TrayNotificationCommand.SetDefaultValue(uBotParameterDefinition, TrayNotificationCommand.LookupText(7098));
			this.parameters.Add(uBotParameterDefinition);
			// A handler is registered for every instance constructed. The null checks let a later
			// handler skip any icon an earlier one has already disposed.
			TrayNotificationCommand.AddProcessExitHandler(TrayNotificationCommand.GetCurrentDomain(), new EventHandler((sender, args) =>
			{
				if (TrayController.TrayIcon != null)
				{
					// Hiding the icon takes it out of the notification area before Dispose.
					// Clearing the static afterwards leaves later readers with null rather than a
					// disposed icon.
					TrayNotificationCommand.SetIconVisible(TrayController.TrayIcon, false);
					TrayNotificationCommand.DisposeComponent(TrayController.TrayIcon);
					TrayController.TrayIcon = null;
				}
				if (BalloonTipCommand.ActiveTrayIcon != null)
				{
					TrayNotificationCommand.SetIconVisible(BalloonTipCommand.ActiveTrayIcon, false);
					TrayNotificationCommand.DisposeComponent(BalloonTipCommand.ActiveTrayIcon);
					BalloonTipCommand.ActiveTrayIcon = null;
				}
			}));
		}

		public void Execute(IUBotStudio a, Dictionary<string, string> b)
		{
			// When the activation check warns, nothing is read and the fields keep the values from
			// the previous run.
			if (Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			// A missing dictionary key, a failed parse, or no current WPF Application
			// (Application.Current is null) all land in the catch block, and no popup is shown.
			try
			{
				// The gate skips the popup only when the parameter parses false and the lowercased
				// process name equals text 7228. When the parameter is true, the process name is
				// never checked.
				if (!bool.Parse(b[StringResources.StringTable.Get(7058)]) && Process.GetCurrentProcess().ProcessName.ToLower() == StringResources.StringTable.Get(7228))
				{
					return;
				}
				// Fields are assigned one at a time. If a later parse throws, the earlier fields
				// on this instance already hold the new values, even though nothing was queued.
				this.title = b[StringResources.StringTable.Get(9948)];
				this.message = b[StringResources.StringTable.Get(10070)];
				this.detail = b[StringResources.StringTable.Get(10168)];
				this.iconSource = b[StringResources.StringTable.Get(10566)];
				this.duration = double.Parse(b[StringResources.StringTable.Get(10284)]);
				this.iconKind = b[StringResources.StringTable.Get(10380)];
				// Example: an empty title, or one equal to the placeholder default, becomes text
				// 11048. Any other title is kept as entered.
				if (string.IsNullOrEmpty((string)this.title) || (string)this.title == StringResources.StringTable.Get(10050))
				{
					this.title = StringResources.StringTable.Get(11048);
				}
				if (string.IsNullOrEmpty((string)this.message) || (string)this.message == StringResources.StringTable.Get(10050))
				{
					this.message = StringResources.StringTable.Get(11132);
				}
				this.hideOnMinimize = bool.Parse(b[StringResources.StringTable.Get(10900)]);
				this.showInTray = bool.Parse(b[StringResources.StringTable.Get(11006)]);
				this.clickAction = b[StringResources.StringTable.Get(10450)];
				// BeginInvoke only queues the call and returns at once. The popup reads the fields
				// of a copy taken here, so a second Execute before then cannot change the values
				// the first call shows.
				System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(((TrayNotificationCommand)this.MemberwiseClone()).ShowOnUiThread), new object[0]);
			}
			catch (Exception e)
			{
				ErrorReporter.ErrorReporter.Report(this, e, "", true);
			}
		}

		public string Category
		{
			get
			{
				// GetInterface returns null when this type implements no interface with the name
				// in text 7318. In that case text 9240 is joined with text 7372; otherwise it is
				// joined with text 7348.
				return (string)TrayNotificationCommand.ConcatStrings(TrayNotificationCommand.LookupText(9240), TrayNotificationCommand.TypesEqual(TrayNotificationCommand.GetObjectType(this).GetInterface((string)TrayNotificationCommand.LookupText(7318)), null) ? TrayNotificationCommand.LookupText(7372) : TrayNotificationCommand.LookupText(7348));
			}
		}

		public string CommandName
		{
			get
			{
				return (string)TrayNotificationCommand.LookupText(11214);
			}
		}

		public string FunctionName
		{
			get
			{
				return (string)TrayNotificationCommand.LookupText(11250);
			}
		}

		/// <summary>
		/// This returns the empty string set in the constructor, because Execute does not assign
		/// returnValue.
		/// </summary>
		public object GetValue()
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
		/// The simple type name of returnValue is tested for text 7500 before text 7522, so a name
		/// containing both maps to UBotTable. A name containing neither falls back to String.
		/// </summary>
		public UBotType GetValueType()
		{
			string typeName = (string)TrayNotificationCommand.GetTypeName(this.returnValue.GetType());
			if (TrayNotificationCommand.StringContains(typeName, TrayNotificationCommand.LookupText(7500)))
			{
				return UBotType.UBotTable;
			}
			if (TrayNotificationCommand.StringContains(typeName, TrayNotificationCommand.LookupText(7522)))
			{
				return UBotType.UBotList;
			}
			return UBotType.String;
		}

		/// <summary>
		/// This runs on the dispatcher thread against the cloned instance, so it sees the values
		/// captured when the call was queued, along with the current application's main window.
		/// </summary>
		private void ShowOnUiThread()
		{
			TrayNotificationCommand.ShowNotification(TrayNotificationCommand.GetMainWindow(TrayNotificationCommand.GetCurrentApplication()), this.title, this.message, this.detail, this.iconSource, this.duration, this.iconKind, this.clickAction, this.hideOnMinimize, this.showInTray);
		}

		/// <summary>
		/// The runtime calls the static constructor once, before the type is first used.
		/// ModuleInitializer therefore runs before the instance constructor's PrepareRuntime.
		/// </summary>
		static TrayNotificationCommand()
		{
			TrayNotificationCommand.LoadLibrary();
		}

		internal static void PrepareRuntime()
		{
			Startup.Bootstrapper.Initialize();
		}

		/// <summary>
		/// The result is returned as object, so every caller casts it to string itself.
		/// </summary>
		internal static object LookupText(int id)
		{
			return StringResources.StringTable.Get(id);
		}

		/// <summary>
		/// A definition of any other type throws InvalidCastException.
		/// </summary>
		internal static void SetDefaultValue(object definition, object value)
		{
			((UBotParameterDefinition)definition).DefaultValue = value;
		}

		internal static object GetCurrentDomain()
		{
			return AppDomain.CurrentDomain;
		}

		/// <summary>
		/// The handler is added with += and is not removed anywhere in this class.
		/// </summary>
		internal static void AddProcessExitHandler(object domain, object handler)
		{
			((AppDomain)domain).ProcessExit += (EventHandler)handler;
		}

		internal static Type GetObjectType(object value)
		{
			return value.GetType();
		}

		/// <summary>
		/// Category passes null as the right side to test whether GetInterface found nothing.
		/// </summary>
		internal static bool TypesEqual(Type left, Type right)
		{
			return left == right;
		}

		internal static object ConcatStrings(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		/// <summary>
		/// MemberInfo.Name has no namespace, and a generic type's name carries a backtick and
		/// arity, for example List`1.
		/// </summary>
		internal static object GetTypeName(object member)
		{
			return ((MemberInfo)member).Name;
		}

		/// <summary>
		/// string.Contains with a string argument compares ordinally, so the match is
		/// case-sensitive.
		/// </summary>
		internal static bool StringContains(object text, object part)
		{
			return ((string)text).Contains((string)part);
		}

		internal static object GetCurrentApplication()
		{
			return System.Windows.Application.Current;
		}

		internal static object GetMainWindow(object application)
		{
			return ((System.Windows.Application)application).MainWindow;
		}

		/// <summary>
		/// All arguments are forwarded unchanged to TrayController.Configure.
		/// </summary>
		internal static void ShowNotification(object window, object title, object message, object detail, object iconSource, double duration, object iconKind, object clickAction, bool hideOnMinimize, bool showInTray)
		{
			TrayController.Configure(window, title, message, detail, iconSource, duration, iconKind, clickAction, hideOnMinimize, showInTray);
		}

		internal static void LoadLibrary()
		{
			Bootstrap.ModuleInitializer.Initialize();
		}

		/// <summary>
		/// The object must be a Windows Forms NotifyIcon, or the cast throws.
		/// </summary>
		internal static void SetIconVisible(object icon, bool visible)
		{
			((System.Windows.Forms.NotifyIcon)icon).Visible = visible;
		}

		/// <summary>
		/// Any System.ComponentModel.Component is accepted here.
		/// </summary>
		internal static void DisposeComponent(object component)
		{
			((Component)component).Dispose();
		}

		/// <summary>
		/// Set to the empty string in the constructor and read by GetValue and GetValueType.
		/// </summary>
		private object returnValue;

		private object title;

		private object message;

		private object detail;

		private object iconSource;

		/// <summary>
		/// Starts at 3.0 and is replaced by the parsed parameter on every run that gets past the
		/// gate.
		/// </summary>
		private double duration;

		private object iconKind;

		private object clickAction;

		/// <summary>
		/// Defaults to false and is overwritten from its parameter on every successful Execute.
		/// </summary>
		private bool hideOnMinimize;

		/// <summary>
		/// Like hideOnMinimize, this is overwritten from the parameters on every successful Execute.
		/// </summary>
		private bool showInTray = false;

		/// <summary>
		/// Filled once in the constructor and exposed directly by ParameterDefinitions.
		/// MemberwiseClone copies only the reference, so the queued copy shares this same list.
		/// </summary>
		private readonly List<UBotParameterDefinition> parameters;
	}
}
