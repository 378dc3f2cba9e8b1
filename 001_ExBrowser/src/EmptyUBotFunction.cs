using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;
using UBotPlugin;

/// <summary>
/// A function with a fixed name and category that takes no parameters.
/// </summary>
internal sealed class EmptyUBotFunction : IUBotFunction
{
	private string _returnValue;
	/// <summary>
	/// Nothing is ever added, so ParameterDefinitions is always empty.
	/// </summary>
	private readonly List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();

	public UBotType ReturnValueType {
		get {
			return UBotType.String;
		}
	}

	public string Category {
		get {
			return ResourceStringLoader.ResolveString(2017492155);
		}
	}

	public string FunctionName {
		get {
			return ResourceStringLoader.ResolveString(2017460762);
		}
	}

	public object ReturnValue {
		get {
			// Null until Execute first runs, then always the same string.
			return _returnValue;
		}
	}

	public IEnumerable<UBotParameterDefinition> ParameterDefinitions {
		get {
			return _parameters;
		}
	}

	public UBotVersion UBotVersion {
		get {
			return UBotVersion.Standard;
		}
	}

	/// <summary>
	/// Takes no parameters and always sets the same fixed string.
	/// </summary>
	public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
	{
		_returnValue = ResourceStringLoader.ResolveString(2017460858);
	}
}
