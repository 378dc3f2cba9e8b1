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

internal sealed class DismissAlertCommand : IUBotCommand
{
	/// <summary>
	/// Empty, so the command takes no parameters.
	/// </summary>
	private readonly List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();

	public string Category {
		get {
			return ResourceStringLoader.ResolveString(2017481121);
		}
	}

	public string CommandName {
		get {
			return ResourceStringLoader.ResolveString(2017481875);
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
		// Without a browser registered for this thread the call returns silently and nothing is
		// logged.
		if (!ThreadRegistry.HasBrowser(threadId)) {
			return;
		}
		IWebDriver driver = DriverRegistry.GetDriver(threadId);
		try {
			// Throws when no alert is open. That case is logged like any other failure.
			driver.SwitchTo().Alert().Dismiss();
		} catch (Exception ex) {
			// Failures are logged against the thread id and not rethrown, so the script keeps
			// running.
			ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017481970) + Environment.NewLine + ex);
		}
	}
}
