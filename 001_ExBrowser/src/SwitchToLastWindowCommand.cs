/*
 * Plugin command with no parameters that switches the browser registered for the calling thread to
 * the last handle in WindowHandles, after a half-second pause. Any exception is logged under the
 * thread id instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OpenQA.Selenium;
using UBotPlugin;

internal sealed class SwitchToLastWindowCommand
	:IUBotCommand{
	private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();

	public SwitchToLastWindowCommand() {
	}

	public string Category {
		get { return ResourceStringLoader.ResolveString(2017481121); }
	}

	public string CommandName {
		get { return ResourceStringLoader.ResolveString(2017481967); }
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

		try {
			IWebDriver browser = DriverRegistry.GetDriver(id);
			int i = browser.WindowHandles.Count;
			string mainWindow = browser.CurrentWindowHandle;
			Thread.Sleep(500);
			// WindowHandles is read again after the pause, so a window that opens during the wait
			// is included; Last throws on an empty list, and the catch logs it.
			browser.SwitchTo().Window(browser.WindowHandles.Last());
		} catch (Exception ex) {
			ErrorLogger.Log(id, ResourceStringLoader.ResolveString(2017483575) + Environment.NewLine + ex);
		}
	}
}
