/*
 * Plugin command that copies its single string parameter to the clipboard through the WPF
 * Clipboard class.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using UBotPlugin;

internal sealed class SetClipboardTextCommand
	:IUBotCommand{
	private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();

	public SetClipboardTextCommand() {
		_parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017485544), UBotType.String));
	}

	public string Category {
		get { return ResourceStringLoader.ResolveString(2017485568); }
	}

	public string CommandName {
		get { return ResourceStringLoader.ResolveString(2017486483); }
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
		// Every exception is swallowed, including a missing parameter key or a clipboard failure.
		// The command never reports an error, and the clipboard may simply stay unchanged.
		try {
			Clipboard.SetText(parameters[ResourceStringLoader.ResolveString(2017485544)]);
		} catch (Exception) {
		}
	}
}
