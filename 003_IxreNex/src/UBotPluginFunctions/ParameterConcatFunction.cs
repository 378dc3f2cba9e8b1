/*
 * Builds a UBot Studio plugin function that collects eight string parameters and joins them with
 * separator strings from a shared string table into one text value, which it stores as the
 * function's return value. The constructor registers the parameter definitions in a fixed order.
 * Execute reads the values back using the same table keys and rebuilds the result on each run. The
 * small static helpers wrap casts, lookups and comparisons used by the properties and the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UBotPlugin;

namespace UBotPluginFunctions
{
	internal partial class ParameterConcatFunction : IUBotFunction
	{
		/// <summary>
		/// Result of the last successful Execute; it starts as an empty string, so ReturnValueType
		/// can read its type before any run.
		/// </summary>
		private object returnValue;

		private readonly List<UBotParameterDefinition> parameterDefinitions;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsHiddenFunction()
		{
			return false;
		}

		public string Category
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The flag is true when the runtime type does not implement the interface named by
				// table entry 7318, and that case picks the 7372 suffix over the 7348 one.
				bool flag = ParameterConcatFunction.AreTypesEqual(ParameterConcatFunction.GetRuntimeType(this).GetInterface((string)ParameterConcatFunction.LookupString(7318)), null);
				string result;
				if (flag)
				{
					result = (string)ParameterConcatFunction.Concat(ParameterConcatFunction.LookupString(20036), ParameterConcatFunction.LookupString(7372));
				}
				else
				{
					result = (string)ParameterConcatFunction.Concat(ParameterConcatFunction.LookupString(20036), ParameterConcatFunction.LookupString(7348));
				}
				return result;
			}
		}

		public string CommandName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)ParameterConcatFunction.LookupString(21266);
			}
		}

		public string FunctionName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)ParameterConcatFunction.LookupString(21294);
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
				// The type's simple name is tested against two table strings in order: the first
				// match wins, and String is the fallback.
				string text = (string)ParameterConcatFunction.GetMemberName(this.returnValue.GetType());
				if (ParameterConcatFunction.StringContains(text, ParameterConcatFunction.LookupString(7500)))
				{
					return (UBotType)3;
				}
				if (ParameterConcatFunction.StringContains(text, ParameterConcatFunction.LookupString(7522)))
				{
					return (UBotType)2;
				}
				return UBotType.String;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ParameterConcatFunction()
		{
			// Both fields are assigned before the bootstrapper receives this instance.
			this.returnValue = "";
			this.parameterDefinitions = new List<UBotParameterDefinition>();
			global::Startup.Bootstrapper.InitializeInstance(this);
			// Each table key used to name a definition here is the same key Execute uses to read
			// that parameter, so a key changed in one place must be changed in the other.
			UBotParameterDefinition item = new UBotParameterDefinition((string)ParameterConcatFunction.LookupString(20160), UBotType.String);
			ParameterConcatFunction.SetDefaultValue(item, ParameterConcatFunction.LookupString(20172));
			this.parameterDefinitions.Add(item);
			UBotParameterDefinition item2 = new UBotParameterDefinition((string)ParameterConcatFunction.LookupString(20304), UBotType.String);
			ParameterConcatFunction.SetDefaultValue(item2, ParameterConcatFunction.LookupString(20326));
			this.parameterDefinitions.Add(item2);
			UBotParameterDefinition item3;
			item3 = new UBotParameterDefinition((string)ParameterConcatFunction.LookupString(20466), UBotType.String);
			ParameterConcatFunction.SetDefaultValue(item3, ParameterConcatFunction.LookupString(20488));
			this.parameterDefinitions.Add(item3);
			item3 = new UBotParameterDefinition((string)ParameterConcatFunction.LookupString(20634), UBotType.String);
			ParameterConcatFunction.SetDefaultValue(item3, ParameterConcatFunction.LookupString(20650));
			this.parameterDefinitions.Add(item3);
			item3 = new UBotParameterDefinition((string)ParameterConcatFunction.LookupString(20688), UBotType.String);
			ParameterConcatFunction.SetDefaultValue(item3, ParameterConcatFunction.LookupString(20708));
			this.parameterDefinitions.Add(item3);
			item3 = new UBotParameterDefinition((string)ParameterConcatFunction.LookupString(20780), UBotType.String);
			ParameterConcatFunction.SetDefaultValue(item3, ParameterConcatFunction.LookupString(20796));
			this.parameterDefinitions.Add(item3);
			UBotParameterDefinition item4 = new UBotParameterDefinition((string)ParameterConcatFunction.LookupString(20896), UBotType.String);
			// The seventh parameter offers a single empty option and defaults to empty.
			item4.Options = new string[]
			{
				""
			};
			ParameterConcatFunction.SetDefaultValue(item4, "");
			this.parameterDefinitions.Add(item4);
			UBotParameterDefinition item5 = new UBotParameterDefinition((string)ParameterConcatFunction.LookupString(20948), UBotType.String);
			item5.Options = new string[]
			{
				(string)ParameterConcatFunction.LookupString(20964)
			};
			ParameterConcatFunction.SetDefaultValue(item5, "");
			this.parameterDefinitions.Add(item5);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Execute(IUBotStudio uBotStudio, Dictionary<string, string> parameters)
		{
			// When the check returns true, Execute returns without assigning returnValue, so
			// ReturnValue keeps the previous result or the initial empty string.
			bool flag = Guards.UpdateManager.WarnIfNotActivated();
			if (!flag)
			{
				// The dictionary indexer throws KeyNotFoundException if the host omits any of
				// these keys.
				string pattern = parameters[StringResources.StringTable.Get(20160)];
				string text = parameters[StringResources.StringTable.Get(20304)];
				string options = parameters[StringResources.StringTable.Get(20466)];
				string callOut = parameters[StringResources.StringTable.Get(20634)];
				string numberOfRetry = parameters[StringResources.StringTable.Get(20688)];
				string isInput = parameters[StringResources.StringTable.Get(20780)];
				string value = parameters[StringResources.StringTable.Get(20896)];
				string value2 = "";
				// The prefix is added only for a non-empty seventh value. For example, "x" becomes
				// entry 21002 + "x" + entry 14140 at the front of the result, and an empty value
				// adds nothing.
				if (value != "")
				{
					value2 = StringResources.StringTable.Get(21002) + value + StringResources.StringTable.Get(14140);
				}
				string text2 = parameters[StringResources.StringTable.Get(20948)];
				// The fields appear in definition order, each behind its own separator, and the
				// eighth value comes last with no trailing separator.
				this.returnValue = value2 + StringResources.StringTable.Get(21096) + pattern + StringResources.StringTable.Get(21126) + text + StringResources.StringTable.Get(21158) + options + StringResources.StringTable.Get(21188) + callOut + StringResources.StringTable.Get(21210) + numberOfRetry + StringResources.StringTable.Get(21238) + isInput + StringResources.StringTable.Get(21246) + text2;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LookupString(int index)
		{
			return StringResources.StringTable.Get(index);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDefaultValue(object definition, object defaultValue)
		{
			((UBotParameterDefinition)definition).DefaultValue = defaultValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetRuntimeType(object instance)
		{
			return instance.GetType();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreTypesEqual(Type left, Type right)
		{
			// Uses the Type equality operator, so comparing with null is true exactly when the
			// interface lookup found nothing.
			return left == right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object Concat(object first, object second)
		{
			// Both arguments are cast to string, and string concatenation treats a null operand as
			// empty.
			return (string)first + (string)second;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMemberName(object type)
		{
			return ((Type)type).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringContains(object text, object part)
		{
			// String.Contains compares ordinally and throws ArgumentNullException when the part is
			// null.
			return ((string)text).Contains((string)part);
		}
	}
}
