/*
 * Plugin function that answers whether a selector parameter matches an element in the browser
 * registered for the calling thread. The answer is one of two resolved strings. The negative one
 * comes back when the thread has no browser, when SelectorElementFinder returns null, or when the
 * lookup throws.
 */
using System.Collections.Generic;
using OpenQA.Selenium;
using UBotPlugin;
using System;

internal sealed class ElementExistsFunction
	:IUBotFunction{
	private string _returnValue;
	private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();

	public ElementExistsFunction() {
		_parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017487752), UBotType.String));
	}

	public string Category { get { return ResourceStringLoader.ResolveString(2017488914); } }

	public string FunctionName { get { return ResourceStringLoader.ResolveString(2017491675); } }

	public void Execute(IUBotStudio studio, Dictionary<string, string> parameters) {
		// The managed thread id is the key into both ThreadRegistry and DriverRegistry, so only a
		// browser registered under this thread is seen.
		int browserId = System.Threading.Thread.CurrentThread.ManagedThreadId;

		if (!ThreadRegistry.HasBrowser(browserId)) {
			_returnValue = ResourceStringLoader.ResolveString(2017479715);
			return;
		}

		IWebDriver browser = DriverRegistry.GetDriver(browserId);

		try {
			_returnValue = SelectorElementFinder.FindElement(browser, parameters[ResourceStringLoader.ResolveString(2017487752)]) != null
				? ResourceStringLoader.ResolveString(2017479736)
				: ResourceStringLoader.ResolveString(2017479715);
		} catch (Exception) {
			_returnValue = ResourceStringLoader.ResolveString(2017479715);
		}
	}

	public IEnumerable<UBotParameterDefinition> ParameterDefinitions { get { return _parameterDefinitions; } }

	public object ReturnValue { get { return _returnValue; } }

	public UBotType ReturnValueType {
		get { return UBotType.String; }
	}

	public UBotVersion UBotVersion {
		get { return UBotVersion.Standard; }
	}
}
