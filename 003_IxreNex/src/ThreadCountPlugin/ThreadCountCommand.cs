/*
 * Changes the shared NodeThread.Count counter from a UBot script. Increment and Decrement adjust
 * it atomically with Interlocked, and Reset sets it to zero. The constructor declares a single
 * "Type" parameter with those three options, and Execute branches on its value. A static
 * StoredValue string is set empty by the static constructor and again on every run that is neither
 * Increment nor Decrement; GetResultText and ReturnValueType both read it. The static constructor
 * calls ModuleInitializer and then Bootstrapper, and each instance constructor calls
 * Bootstrapper.Initialize once more.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using IxreNex;
using Bootstrap;
using Guards;
using StringResources;
using Startup;
using UBotPlugin;

namespace ThreadCountPlugin
{
	internal partial class ThreadCountCommand : IUBotCommand
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ThreadCountCommand()
		{
			// This is the second call to Bootstrapper.Initialize, because the static constructor
			// has already run it once for the type.
			ThreadCountCommand.Initialize();
			this.parameterDefinitions = new List<UBotParameterDefinition>();
			global::Startup.Bootstrapper.InitializeInstance(this);
			UBotParameterDefinition uBotParameterDefinition = new UBotParameterDefinition("Type", UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				"Increment",
				"Decrement",
				"Reset"
			};
			uBotParameterDefinition.DefaultValue = "";
			this.parameterDefinitions.Add(uBotParameterDefinition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
		{
			// Returns before the counter is touched when the activation check reports true.
			if (UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			string text = parameters["Type"];
			try
			{
				// Any value other than "Increment" or "Decrement", including "Reset" and the empty
				// default, clears StoredValue; "Reset" also sets NodeThread.Count back to zero.
				if (!(text == "Increment"))
				{
					if (text != "Decrement")
					{
						ThreadCountCommand.StoredValue = "";
						if (text == "Reset")
						{
							// Interlocked.Exchange stores zero atomically, so an Increment or
							// Decrement running on another thread sees either the old value or
							// zero.
							Interlocked.Exchange(ref NodeThread.Count, 0L);
						}
					}
					else
					{
						// The decrement is atomic, so two threads decrementing from 2 reach 0
						// instead of both writing 1. No lower bound is enforced, so the count can
						// drop below zero.
						Interlocked.Decrement(ref NodeThread.Count);
					}
				}
				else
				{
					// Interlocked.Increment on a long keeps the 64-bit update atomic, even in a
					// 32-bit process.
					Interlocked.Increment(ref NodeThread.Count);
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				// Every exception except a thread abort goes to ErrorReporter, and the counter
				// keeps whatever state it reached.
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		public string Category
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// ".Functions" is appended only when the runtime type implements an interface
				// named IUBotFunctionCore.
				return "Utility" + ((!(base.GetType().GetInterface("IUBotFunctionCore") == null)) ? ".Functions" : "");
			}
		}

		public string CommandName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Ubot.Counter";
			}
		}

		public string FunctionName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Counter";
			}
		}

		public bool IsContainer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public object GetResultText()
		{
			// StoredValue is cast to string and formatted with the invariant culture;
			// string.ToString(IFormatProvider) returns the same text, so the result equals
			// StoredValue.
			return ThreadCountCommand.FormatWithProvider(ThreadCountCommand.StoredValue, ThreadCountCommand.GetInvariantCulture());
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UBotType ReturnValueType()
		{
			// StoredValue only ever holds strings in this class, so the type name contains
			// "String" and the result is UBotVariable.
			string text = (string)ThreadCountCommand.GetMemberName(ThreadCountCommand.StoredValue.GetType());
			if (text.Contains("Boolean"))
			{
				return UBotType.UBotList;
			}
			if (text.Contains("String"))
			{
				return UBotType.UBotVariable;
			}
			return UBotType.String;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ThreadCountCommand()
		{
			ThreadCountCommand.WarmUpLibrary();
			ThreadCountCommand.Initialize();
			// StoredValue starts as an empty string so that GetResultText and ReturnValueType can
			// cast it and call GetType on it before Execute has ever run.
			ThreadCountCommand.StoredValue = "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
			Bootstrapper.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookupString(int a)
		{
			return StringTable.Get(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDefaultValue(object a, object b)
		{
			((UBotParameterDefinition)a).DefaultValue = b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnTrue()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ReturnFalse()
		{
			return false;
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
			return (string)a + (string)b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInvariantCulture()
		{
			return CultureInfo.InvariantCulture;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatWithProvider(object a, object b)
		{
			return ((string)a).ToString((IFormatProvider)b);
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
		internal static void WarmUpLibrary()
		{
			ModuleInitializer.Initialize();
		}

		/// <summary>
		/// Because the field is static, every ThreadCountCommand instance shares this one value;
		/// Execute only ever writes an empty string to it.
		/// </summary>
		public static object StoredValue;

		private object reservedValue;

		private readonly List<UBotParameterDefinition> parameterDefinitions;
	}
}
