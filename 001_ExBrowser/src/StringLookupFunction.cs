using System;
using System.Collections;
using System.Collections.Generic;
using UBotPlugin;
using Convert = System.Convert;

/// <summary>
/// A UBot function with no parameters that returns a string looked up by a fixed resource key.
/// </summary>
internal sealed class StringLookupFunction : UBotPlugin.IUBotFunction
{
	public StringLookupFunction()
	{
	}

	public UBotType ReturnValueType
	{
		get
		{
			return UBotType.String;
		}
	}

	public string Category
	{
		get
		{
			return ResourceStringLoader.ResolveString(2017492155);
		}
	}

	public string FunctionName
	{
		get
		{
			return ResourceStringLoader.ResolveString(2017460937);
		}
	}

	public object ReturnValue
	{
		get
		{
			// Null until Execute has run.
			return this.returnValue;
		}
	}

	public IEnumerable<UBotParameterDefinition> ParameterDefinitions
	{
		get
		{
			return this.parameterDefinitions;
		}
	}

	public UBotVersion UBotVersion
	{
		get
		{
			return UBotVersion.Standard;
		}
	}

	public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
	{
		// The result depends on neither studio nor parameters, so every call stores the same
		// resolved string for ReturnValue.
		this.returnValue = ResourceStringLoader.ResolveString(2017460521);
	}

	/// <summary>
	/// Stays empty, so the function declares no parameters.
	/// </summary>
	private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

	private string returnValue;
}
