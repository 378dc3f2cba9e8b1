/*
 * Defines a host plugin command with one string option that, when executed, maps the chosen option
 * to an element name and clicks the matching WPF button in the application's main window. The
 * constructor builds the parameter definition, Execute translates the value and queues
 * InvokeButton on the UI dispatcher, and InvokeButton does the lookup and click there, since WPF
 * elements must be touched on their own thread. All text comes from a numeric string table, and
 * the small static helpers each wrap a single framework call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UBotPlugin;

namespace ButtonInvokeCommands
{
	internal partial class ButtonInvokeCommand : IUBotCommand
	{
		private readonly List<UBotParameterDefinition> parameterDefinitions;

		/// <summary>
		/// Returned by GetTarget and classified by ResolveTargetKind; the constructor starts it as
		/// an empty string.
		/// </summary>
		private object target;

		/// <summary>
		/// Written by Execute on the calling thread and read later by the queued InvokeButton, so a
		/// second Execute before that call runs replaces the name it will use.
		/// </summary>
		private object buttonName;

		/// <summary>
		/// GetInterface returns null when this object's type lacks the interface named by resource
		/// 7318, which selects suffix 7372; otherwise 7348 is appended to base 9240.
		/// </summary>
		public string Category => (string)ConcatStrings(GetResourceString(9240), TypesEqual(GetObjectType(this).GetInterface((string)GetResourceString(7318)), null) ? GetResourceString(7372) : GetResourceString(7348));

		public string CommandName => (string)GetResourceString(9642);

		public string FunctionName => (string)GetResourceString(9680);

		public IEnumerable<UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

		public bool IsContainer => false;

		public UBotVersion UBotVersion => UBotVersion.Standard;

		public ButtonInvokeCommand()
		{
			// Bootstrap initialization runs before the instance is registered and before any
			// resource strings are fetched for the parameter.
			InitializeDependencies();
			target = "";
			parameterDefinitions = new List<UBotParameterDefinition>();
			global::Startup.Bootstrapper.InitializeInstance(this);
			UBotParameterDefinition uBotParameterDefinition = new UBotParameterDefinition((string)GetResourceString(9350), UBotType.String);
			// These ids (9366, 9376, 9390, 9402) are the same ones Execute compares against in its
			// first four branches.
			uBotParameterDefinition.Options = new string[4]
			{
				(string)GetResourceString(9366),
				(string)GetResourceString(9376),
				(string)GetResourceString(9390),
				(string)GetResourceString(9402)
			};
			SetDefaultValue(uBotParameterDefinition, "");
			parameterDefinitions.Add(uBotParameterDefinition);
		}

		public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
		{
			// When this returns true the command ends before reading any parameters.
			if (Guards.UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			try
			{
				// A missing parameter key throws here and is reported by the catch below.
				string text = parameters[StringResources.StringTable.Get(9350)];
				// Only the first four option values are offered in the parameter's Options list;
				// the last two branches match values outside that list. If no branch matches,
				// buttonName is null, and the lookup below then finds no button.
				buttonName = null;
				if (text == StringResources.StringTable.Get(9366))
				{
					buttonName = StringResources.StringTable.Get(9464);
				}
				else if (text == StringResources.StringTable.Get(9376))
				{
					buttonName = StringResources.StringTable.Get(9486);
				}
				else if (text == StringResources.StringTable.Get(9390))
				{
					buttonName = StringResources.StringTable.Get(9512);
				}
				else if (text == StringResources.StringTable.Get(9402))
				{
					buttonName = StringResources.StringTable.Get(9548);
				}
				else if (text == StringResources.StringTable.Get(9436))
				{
					buttonName = StringResources.StringTable.Get(9590);
				}
				else if (text == StringResources.StringTable.Get(9448))
				{
					buttonName = StringResources.StringTable.Get(9614);
				}
				// BeginInvoke queues the click asynchronously, so Execute returns before it
				// happens, and exceptions in InvokeButton are not caught by this try block.
				Application.Current.Dispatcher.BeginInvoke(new Action(InvokeButton));
			}
			catch (Exception ex)
			{
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		public object GetTarget()
		{
			return target;
		}

		/// <summary>
		/// Tests the runtime type's simple name: containing resource 7500 gives UBotList, else
		/// containing 7522 gives UBotVariable, otherwise String. The list check comes first, so a
		/// name containing both gives UBotList.
		/// </summary>
		public UBotType ResolveTargetKind()
		{
			string text = (string)GetMemberName(target.GetType());
			if (StringContains(text, GetResourceString(7500)))
			{
				return UBotType.UBotList;
			}
			if (StringContains(text, GetResourceString(7522)))
			{
				return UBotType.UBotVariable;
			}
			return UBotType.String;
		}

		private void InvokeButton()
		{
			// The as cast turns a found element that is not a Button into null, which the next
			// check treats like no match.
			Button button = FindElementByName(GetMainWindow(GetCurrentApplication()), buttonName) as Button;
			// Disabled or currently pressed buttons are left alone, so no click is sent to a
			// button in either state.
			if (button == null || !IsElementEnabled(button) || IsButtonPressed(button))
			{
				return;
			}
			// Going through the automation peer's Invoke pattern raises the button's click as a
			// user action would, instead of calling handlers directly.
			ButtonAutomationPeer buttonAutomationPeer = new ButtonAutomationPeer(button);
			IInvokeProvider invokeProvider = GetAutomationPattern(buttonAutomationPeer, PatternInterface.Invoke) as IInvokeProvider;
			if (invokeProvider != null)
			{
				InvokeProvider(invokeProvider);
			}
		}

		/// <summary>
		/// Runs module initialization once, before the first instance or static member of this type
		/// is used.
		/// </summary>
		static ButtonInvokeCommand()
		{
			RunStartupTasks();
		}

		internal static void InitializeDependencies()
		{
			Startup.Bootstrapper.Initialize();
		}

		internal static object GetResourceString(int id)
		{
			return StringResources.StringTable.Get(id);
		}

		internal static void SetDefaultValue(object definition, object value)
		{
			((UBotParameterDefinition)definition).DefaultValue = value;
		}

		internal static Type GetObjectType(object value)
		{
			return value.GetType();
		}

		internal static bool TypesEqual(Type left, Type right)
		{
			return left == right;
		}

		/// <summary>
		/// Both arguments must be strings or null; a null part concatenates as empty.
		/// </summary>
		internal static object ConcatStrings(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		internal static object GetMemberName(object member)
		{
			return ((MemberInfo)member).Name;
		}

		/// <summary>
		/// A null text throws NullReferenceException; ResolveTargetKind always passes a type name
		/// here.
		/// </summary>
		internal static bool StringContains(object text, object value)
		{
			return ((string)text).Contains((string)value);
		}

		internal static object GetCurrentApplication()
		{
			return Application.Current;
		}

		internal static object GetMainWindow(object application)
		{
			return ((Application)application).MainWindow;
		}

		/// <summary>
		/// FindName searches the name scope of the given element, here the main window.
		/// </summary>
		internal static object FindElementByName(object element, object name)
		{
			return ((FrameworkElement)element).FindName((string)name);
		}

		internal static bool IsElementEnabled(object element)
		{
			return ((UIElement)element).IsEnabled;
		}

		internal static bool IsButtonPressed(object button)
		{
			return ((ButtonBase)button).IsPressed;
		}

		internal static object GetAutomationPattern(object peer, PatternInterface pattern)
		{
			return ((AutomationPeer)peer).GetPattern(pattern);
		}

		internal static void InvokeProvider(object provider)
		{
			((IInvokeProvider)provider).Invoke();
		}

		internal static void RunStartupTasks()
		{
			Bootstrap.ModuleInitializer.Initialize();
		}
	}
}
