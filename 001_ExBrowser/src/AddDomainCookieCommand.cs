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

internal sealed class AddDomainCookieCommand : IUBotCommand
{
	private readonly List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();

	public AddDomainCookieCommand()
	{
		_parameters.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017489389), UBotType.String));
		_parameters.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017485108), UBotType.String));
		_parameters.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017490725), UBotType.String));
	}

	public string Category {
		get {
			return ResourceStringLoader.ResolveString(2017489225);
		}
	}

	public string CommandName {
		get {
			return ResourceStringLoader.ResolveString(2017490706);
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
		int threadId = Thread.CurrentThread.ManagedThreadId;
		// Does nothing when the calling thread has no active session. Errors from the driver are
		// logged and not rethrown.
		if (!ThreadRegistry.HasBrowser(threadId)) {
			return;
		}
		IWebDriver driver = DriverRegistry.GetDriver(threadId);
		DateTime today = DateTime.Today;
		// Expiry is ten days after midnight of the local current day. A cookie added at any hour
		// on a given day therefore expires at the same moment.
		Cookie cookie = new Cookie(parameters[ResourceStringLoader.ResolveString(2017489389)], parameters[ResourceStringLoader.ResolveString(2017485108)], parameters[ResourceStringLoader.ResolveString(2017490725)], ResourceStringLoader.ResolveString(2017490807), today.AddDays(10d));
		try {
			driver.Manage().Cookies.AddCookie(cookie);
		} catch (Exception ex) {
			ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017490815) + Environment.NewLine + ex);
		}
	}
}
