/*
 * Plugin function that takes one string parameter and returns it framed between two fixed strings
 * from ResourceStringLoader.
 */
using System.Collections.Generic;
using UBotPlugin;

internal sealed class WrapValueFunction
	:IUBotFunction{
	private string _returnValue;
	private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();

	public WrapValueFunction() {
		_parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017491167), UBotType.String));
	}

	public UBotType ReturnValueType {
		get { return UBotType.String; }
	}

	public string Category {
		get { return ResourceStringLoader.ResolveString(2017492155); }
	}

	public string FunctionName {
		get { return ResourceStringLoader.ResolveString(2017461971); }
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
		string path = parameters[ResourceStringLoader.ResolveString(2017491167)];
		// Plain concatenation: the value is not checked or escaped, so text already inside it is
		// kept as is. A null value adds nothing between the two fixed parts.
		_returnValue = ResourceStringLoader.ResolveString(2017479048) + path + ResourceStringLoader.ResolveString(2017479573);
	}
}
