/*
 * Plugin function with no parameters. Execute stores a fixed string from ResourceStringLoader as
 * the string return value, and the studio reads it through ReturnValue.
 */
using System.Collections.Generic;
using UBotPlugin;

internal sealed class ConstantStringFunction
	:IUBotFunction{
	/// <summary>
	/// Stays null until Execute runs, so reading ReturnValue before any call gives null.
	/// </summary>
	private string _returnValue;
	private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();

	public ConstantStringFunction() {
	}

	public UBotType ReturnValueType {
		get { return UBotType.String; }
	}

	public string Category {
		get { return ResourceStringLoader.ResolveString(2017492155); }
	}

	public string FunctionName {
		get { return ResourceStringLoader.ResolveString(2017460696); }
	}

	public object ReturnValue {
		get { return _returnValue; }
	}

	public IEnumerable<UBotParameterDefinition> ParameterDefinitions {
		get { return _parameterDefinitions; }
	}

	public UBotVersion UBotVersion {
		get { return UBotVersion.Standard; }
	}

	public void Execute(IUBotStudio studio, Dictionary<string, string> parameters) {
		_returnValue = ResourceStringLoader.ResolveString(2017460282);
	}
}
