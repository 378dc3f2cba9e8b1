using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using UBotPlugin;

/// <summary>
/// Waits up to the given number of seconds until some open window has the expected title. It then
/// returns focus to the window that was current before.
/// </summary>
internal sealed class WaitForWindowTitleCommand
	:IUBotCommand{
	private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();

	public WaitForWindowTitleCommand() {
		_parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017463162), UBotType.String));
		_parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017490265), UBotType.String));
	}

	public string Category {
		get { return ResourceStringLoader.ResolveString(2017490353); }
	}

	public string CommandName {
		get { return ResourceStringLoader.ResolveString(2017463121); }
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
		int id = Thread.CurrentThread.ManagedThreadId;
		// With no browser for this thread, nothing is done and nothing is logged.
		if (!ThreadRegistry.HasBrowser(id)) {
			return;
		}
		IWebDriver browser = DriverRegistry.GetDriver(id);
		try {
			string originalWindow = browser.CurrentWindowHandle;
			// int.Parse throws on empty or non-numeric text. That exception is caught and logged
			// below, and focus is left unchanged.
			int timeoutSeconds = int.Parse(parameters[ResourceStringLoader.ResolveString(2017490265)]);
			try {
				WaitForTitle(browser, timeoutSeconds, parameters[ResourceStringLoader.ResolveString(2017463162)]);
			} finally {
				// The probe switches between windows to read their titles. Without this line, focus
				// would stay on whichever window was checked last, also when the wait times out.
				browser.SwitchTo().Window(originalWindow);
			}
		} catch (Exception ex) {
			ErrorLogger.Log(id, ResourceStringLoader.ResolveString(2017463224) + Environment.NewLine + ex);
		}
	}

	private static void WaitForTitle(IWebDriver driver, int timeoutSeconds, string expectedTitle) {
		// Example: "30" gives a 30-second timeout. If no title matches in time the wait throws,
		// which lands in the log after the switch back.
		TimeSpan timeout = new TimeSpan(0, 0, timeoutSeconds);
		WebDriverWait wait = new WebDriverWait(driver, timeout);
		wait.Until<bool>(d => {
			foreach (string handle in driver.WindowHandles) {
				if (driver.SwitchTo().Window(handle).Title == expectedTitle) {
					return true;
				}
			}
			return false;
		});
	}
}
