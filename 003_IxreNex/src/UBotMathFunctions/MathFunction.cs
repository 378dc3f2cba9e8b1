/*
 * Implements a calculator command for a UBot plugin, with every parameter name and choice looked
 * up by number in a string table. The constructor builds five string parameters: first operand,
 * operation, second operand, rounding digits and output format. Execute reads values back from the
 * parameter dictionary under the same table ids. It parses the operands, picks one Math operation
 * by comparing the operation text with table entries, and stores the result as an
 * invariant-culture string that ReturnValue exposes to the host. Small static wrappers route table
 * lookups, reflection and string calls through separate methods.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Bootstrap;
using Guards;
using Startup;
using StringResources;
using UBotPlugin;

namespace UBotMathFunctions
{
	internal class MathFunction : IUBotFunction
	{
		/// <summary>
		/// Starts as an empty string and holds the last formatted result; an unmatched operation or
		/// a failure leaves the previous value in place.
		/// </summary>
		private object returnValue;

		private readonly List<UBotParameterDefinition> parameterDefinitions;

		/// <summary>
		/// Runs the module initializer once, before the first instance is created or any other
		/// static member is used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static MathFunction()
		{
			RunStaticInitializer();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MathFunction()
		{
			// Bootstrapper setup runs before any of the string table lookups below.
			EnsureRuntimeReady();
			this.returnValue = "";
			this.parameterDefinitions = new List<UBotParameterDefinition>();
			// Each parameter name uses the same table id that Execute uses as its dictionary key,
			// so the two must change together.
			this.parameterDefinitions.Add(new UBotParameterDefinition((string)LookupString(11794), UBotType.String));
			var ubotParameterDefinition = new UBotParameterDefinition((string)LookupString(11812), UBotType.String);
			// These 17 choices line up one to one with the branches in Execute; a choice without a
			// matching branch would leave the result unchanged.
			ubotParameterDefinition.Options = new string[]
			{
				(string)LookupString(14438),
				(string)LookupString(14450),
				(string)LookupString(14470),
				(string)LookupString(14490),
				(string)LookupString(14506),
				(string)LookupString(14524),
				(string)LookupString(14542),
				(string)LookupString(14556),
				(string)LookupString(14570),
				(string)LookupString(14580),
				(string)LookupString(14590),
				(string)LookupString(14600),
				(string)LookupString(14610),
				(string)LookupString(14624),
				(string)LookupString(14634),
				(string)LookupString(14646),
				(string)LookupString(14656)
			};
			// The first operation choice is also the default.
			SetDefaultValue(ubotParameterDefinition, LookupString(14438));
			this.parameterDefinitions.Add(ubotParameterDefinition);
			var secondNumberDefinition = new UBotParameterDefinition((string)LookupString(11834), UBotType.String);
			// The empty choice fails double.Parse in Execute, which leaves the second operand at
			// 0.
			secondNumberDefinition.Options = new string[]
			{
				"",
				(string)LookupString(9148),
				(string)LookupString(14666)
			};
			SetDefaultValue(secondNumberDefinition, "");
			this.parameterDefinitions.Add(secondNumberDefinition);
			var digitsDefinition = new UBotParameterDefinition((string)LookupString(14784), UBotType.String);
			// Only the rounding branch reads this value; Math.Round accepts 0 to 15 digits and
			// throws otherwise, which Execute's outer handler reports.
			digitsDefinition.Options = new string[]
			{
				(string)LookupString(10322),
				(string)LookupString(14856),
				(string)LookupString(14862),
				(string)LookupString(10328),
				(string)LookupString(14868),
				(string)LookupString(10334),
				(string)LookupString(14874),
				(string)LookupString(14880),
				(string)LookupString(14886),
				(string)LookupString(14892)
			};
			SetDefaultValue(digitsDefinition, LookupString(10322));
			this.parameterDefinitions.Add(digitsDefinition);
			var formatDefinition = new UBotParameterDefinition((string)LookupString(14898), UBotType.String);
			// An empty format prints like "G" (general); an unsupported format string makes
			// ToString throw FormatException, which is also reported.
			formatDefinition.Options = new string[]
			{
				"",
				(string)LookupString(14928),
				(string)LookupString(14942),
				(string)LookupString(14956),
				(string)LookupString(14962),
				(string)LookupString(14968),
				(string)LookupString(14992),
				(string)LookupString(15016)
			};
			SetDefaultValue(formatDefinition, LookupString(14928));
			this.parameterDefinitions.Add(formatDefinition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Execute(IUBotStudio botStudio, Dictionary<string, string> parameters)
		{
			// Returns without computing when the activation check reports a problem, so
			// returnValue keeps its previous value.
			if (UpdateManager.WarnIfNotActivated())
			{
				return;
			}
			try
			{
				double firstNumber = 0.0;
				double secondNumber = 0.0;
				int digits = 0;
				// The operation and format lookups sit outside the inner handlers, so a missing
				// key here goes to the outer catch.
				string text = parameters[StringTable.Get(11812)];
				string format = parameters[StringTable.Get(14898)];
				// Each parse failure, whether from a missing key, empty text or a bad number, is
				// swallowed and the operand stays 0. double.Parse uses the current culture while
				// results are written with the invariant culture. For example, a blank second
				// operand with division computes 5 / 0 and stores "Infinity" instead of throwing.
				try
				{
					firstNumber = double.Parse(parameters[StringTable.Get(11794)]);
				}
				catch
				{
				}
				try
				{
					secondNumber = double.Parse(parameters[StringTable.Get(11834)]);
				}
				catch
				{
				}
				try
				{
					digits = int.Parse(parameters[StringTable.Get(14784)]);
				}
				catch
				{
				}
				// The first three operations also accept one alternative text each; == compares
				// ordinally and case-sensitively.
				if (text == StringTable.Get(14438) || text == StringTable.Get(15198))
				{
					this.returnValue = (firstNumber + secondNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14450) || text == StringTable.Get(15218))
				{
					this.returnValue = (firstNumber - secondNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14470) || text == StringTable.Get(15250))
				{
					this.returnValue = (firstNumber * secondNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14490))
				{
					// Double division never throws: x / 0 gives positive or negative infinity and
					// 0 / 0 gives NaN.
					this.returnValue = (firstNumber / secondNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14506))
				{
					// A remainder by 0 gives NaN rather than an exception.
					this.returnValue = (firstNumber % secondNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14524))
				{
					this.returnValue = Math.Ceiling(firstNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14542))
				{
					this.returnValue = Math.Floor(firstNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14556))
				{
					// Math.Round rounds midpoints to even by default, so 2.5 with 0 digits gives 2
					// and 3.5 gives 4.
					this.returnValue = Math.Round(firstNumber, digits).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14570))
				{
					this.returnValue = Math.Pow(firstNumber, secondNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14580))
				{
					this.returnValue = Math.Max(firstNumber, secondNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14590))
				{
					this.returnValue = Math.Min(firstNumber, secondNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14600))
				{
					// secondNumber is the logarithm base here; the single-operand branches below
					// ignore it.
					this.returnValue = Math.Log(firstNumber, secondNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14610))
				{
					this.returnValue = Math.Log10(firstNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14624))
				{
					this.returnValue = Math.Abs(firstNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14634))
				{
					// Sqrt of a negative number returns NaN rather than throwing.
					this.returnValue = Math.Sqrt(firstNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14646))
				{
					// Sin and Cos take the operand in radians.
					this.returnValue = Math.Sin(firstNumber).ToString(format, CultureInfo.InvariantCulture);
				}
				else if (text == StringTable.Get(14656))
				{
					this.returnValue = Math.Cos(firstNumber).ToString(format, CultureInfo.InvariantCulture);
				}
			}
			catch (Exception ex)
			{
				// Any exception escaping the branches, such as a missing operation key, a bad
				// format or out-of-range digits, goes to the error reporter instead of reaching
				// the host.
				ErrorReporter.ErrorReporter.Report(this, ex, "", true);
			}
		}

		public string Category
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Appends one of two suffixes to a fixed prefix, chosen by whether GetInterface
				// finds an interface with the looked-up name on the runtime type; a null result
				// means it is not implemented.
				return (string)ConcatStrings(LookupString(15282), AreTypesEqual(GetObjectType(this).GetInterface((string)LookupString(7318)), null) ? LookupString(7372) : LookupString(7348));
			}
		}

		public string CommandName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)LookupString(15310);
			}
		}

		public string FunctionName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)LookupString(15336);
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
				// Classifies by the short name of the result's runtime type, checked against two
				// table substrings in order; anything else counts as String.
				string value = (string)GetMemberName(this.returnValue.GetType());
				if (StringContains(value, LookupString(7500)))
				{
					return UBotType.UBotList;
				}
				if (StringContains(value, LookupString(7522)))
				{
					return UBotType.Boolean;
				}
				return UBotType.String;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnsureRuntimeReady()
		{
			Bootstrapper.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookupString(int a)
		{
			// Returns object, so every caller casts the result to string.
			return StringTable.Get(a);
		}

		/// <summary>
		/// Throws InvalidCastException if the first argument is not a UBotParameterDefinition.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDefaultValue(object a, object b)
		{
			((UBotParameterDefinition)a).DefaultValue = b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetObjectType(object a)
		{
			return a.GetType();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreTypesEqual(Type a, Type b)
		{
			// Uses Type equality, so a null from GetInterface compares equal only to null.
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
			// Expects a MemberInfo such as a Type and returns its simple name without the
			// namespace.
			return ((MemberInfo)a).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringContains(object a, object b)
		{
			// Ordinal, case-sensitive substring test; a null first argument throws
			// NullReferenceException and a null second argument throws ArgumentNullException.
			return ((string)a).Contains((string)b);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RunStaticInitializer()
		{
			ModuleInitializer.Initialize();
		}
	}
}
