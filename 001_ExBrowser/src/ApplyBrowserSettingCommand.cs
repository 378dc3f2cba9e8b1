/*
 * Plugin command with two string parameters. Execute makes three KeyboardInput calls in a fixed
 * order: CreateBrowser with the first parameter and 5, then Navigate with the second parameter,
 * then MaximizeBrowser. The parameter names are resolved once in the constructor and again in
 * Execute to index the dictionary, so both places must use the same keys.
 */
using System.Collections.Generic;
using UBotPlugin;

internal sealed class ApplyBrowserSettingCommand
	:IUBotCommand{
	private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();

	public ApplyBrowserSettingCommand() {
		_parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017480791), UBotType.String));
		_parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017480888), UBotType.String));
	}

	public string Category {
		get { return ResourceStringLoader.ResolveString(2017481166); }
	}

	public string CommandName {
		get { return ResourceStringLoader.ResolveString(2017480879); }
	}

	public bool IsContainer {
		get { return false; }
	}

	public IEnumerable<UBotParameterDefinition> ParameterDefinitions {
		get { return _parameterDefinitions; }
	}

	public UBotVersion UBotVersion {
		get { return UBotVersion.Standard; }
	}

	public void Execute(IUBotStudio studio, Dictionary<string, string> parameters) {
		// A missing key makes the dictionary indexer throw KeyNotFoundException, and nothing here
		// catches it.
		string browserType = parameters[ResourceStringLoader.ResolveString(2017480791)];
		string parameter = parameters[ResourceStringLoader.ResolveString(2017480888)];
		KeyboardInput.CreateBrowser(browserType, string.Empty, 5);

		KeyboardInput.Navigate(browserType, string.Empty, ResourceStringLoader.ResolveString(2017480953), parameter);
		KeyboardInput.MaximizeBrowser(browserType, string.Empty, ResourceStringLoader.ResolveString(2017480940), ResourceStringLoader.ResolveString(2017480909), 1, -2147483647, -2147483647);
	}
}
