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
/// Shows the single parameter's text through MessageHelper.Show. Unlike the browser commands, it
/// needs no browser registered for the thread.
/// </summary>
internal sealed class ShowMessageCommand : IUBotCommand
{
	private readonly List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();

	public ShowMessageCommand()
	{
		// Execute reads the value with this same resource id, so the two must stay in step.
		_parameters.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017483912), UBotType.String));
	}

	public string Category {
		get {
			return ResourceStringLoader.ResolveString(2017484640);
		}
	}

	public string CommandName {
		get {
			return ResourceStringLoader.ResolveString(2017484023);
		}
	}

	public bool IsContainer {
		get {
			return false;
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

	public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
	{
		MessageHelper.Show(parameters[ResourceStringLoader.ResolveString(2017483912)]);
	}
}
