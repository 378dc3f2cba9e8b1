/*
 * Reports the shared NodeThread.Count counter to a UBot script as text, without changing it. The
 * constructor declares a single "Type" parameter whose options choose the query. Execute reads
 * that parameter, writes "True", "False" or the count's digits into returnValue, and the host then
 * reads the result through ReturnValue. The static constructor runs ModuleInitializer before the
 * instance constructor calls Bootstrapper.Initialize, so that order holds for every instance. This
 * class only reads the counter and never writes it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using IxreNex;
using Bootstrap;
using Guards;
using StringResources;
using Startup;
using UBotPlugin;

namespace ThreadCountFunctions
{
	internal partial class ThreadCountFunction : IUBotFunction
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ThreadCountFunction()
		{
			// The static constructor has already called WarmUpLibrary by this point, so
			// ModuleInitializer runs before Bootstrapper.Initialize.
			ThreadCountFunction.Initialize();
			this.returnValue = "";
			this.parameterDefinitions = new List<UBotParameterDefinition>();
			global::Startup.Bootstrapper.InitializeInstance(this);
			UBotParameterDefinition uBotParameterDefinition = new UBotParameterDefinition("Type", UBotType.String);
			uBotParameterDefinition.Options = new string[]
			{
				"Count",
				"Increment",
				"Decrement",
				"IsZero",
				"IsGreaterThanZero"
			};
			uBotParameterDefinition.DefaultValue = "";
			this.parameterDefinitions.Add(uBotParameterDefinition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
		{
			// When the activation check returns true, the method exits before returnValue is
			// cleared, so the previous result stays readable.
			if (UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			string text = parameters["Type"];
			// Clearing returnValue before each query means an aborted or failed run leaves an
			// empty string instead of the last answer.
			this.returnValue = "";
			try
			{
				if (text == "Count" || text == "Count")
				{
					// Convert.ToString gives the decimal digits of the long, so a count of 3
					// returns "3".
					this.returnValue = Convert.ToString(NodeThread.Count);
				}
				else if (text == "IsZero")
				{
					this.returnValue = (NodeThread.Count == 0L ? "True" : "False");
				}
				else if (text == "IsGreaterThanZero")
				{
					this.returnValue = (NodeThread.Count > 0L ? "True" : "False");
				}
				else
				{
					try
					{
						// Strips every "<...Count>" token and parses the rest as an Int32. For
						// example "<x.Count>5" becomes 5, "Increment" cannot parse and falls to
						// the catch, and an empty result also fails to parse and gives "False".
						long num = Convert.ToInt32(Regex.Replace(text, "<(.*?)[.]Count>", ""));
						// A num of 0 or less falls back to the test "any count above zero".
						// Otherwise it checks whether the count has reached num: with num 5, a
						// count of 7 gives "True" and a count of 4 gives "False".
						this.returnValue = ((num <= 0L) ? (NodeThread.Count > 0L ? "True" : "False") : (NodeThread.Count >= num ? "True" : "False"));
					}
					catch
					{
						// Any parse failure, overflow included, yields "False" instead of an error
						// report, so "Increment" and "Decrement" here never change the counter.
						this.returnValue = "False";
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				// ThreadAbortException is swallowed above, so aborting a script thread raises no
				// report; every other exception goes to ErrorReporter.
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		public string Category
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// ".Functions" is appended only when the runtime type implements an interface
				// named IUBotFunctionCore; otherwise the category is plain "Utility".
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

		public object ReturnValue
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.returnValue;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsContainer()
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
				// The result is chosen by the runtime type name of returnValue. Execute and the
				// constructor only store strings, so this yields UBotVariable; a Boolean would
				// give UBotList, and any other type would give String.
				string text = (string)ThreadCountFunction.GetMemberName(this.returnValue.GetType());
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
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ThreadCountFunction()
		{
			// Runs once, before the first instance is created, and triggers ModuleInitializer
			// ahead of any Bootstrapper call.
			ThreadCountFunction.WarmUpLibrary();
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
		/// Holds the last query result as a string; both ReturnValue and ReturnValueType read it.
		/// </summary>
		private object returnValue;

		private object reservedValue;

		/// <summary>
		/// Built once in the constructor with the single Type parameter, and returned unchanged by
		/// ParameterDefinitions.
		/// </summary>
		private readonly List<UBotParameterDefinition> parameterDefinitions;
	}
}
