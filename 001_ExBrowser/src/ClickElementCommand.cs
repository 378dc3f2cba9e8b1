/*
 * Finds the element that the "Selector" parameter matches in the calling thread's browser and
 * clicks it, doing nothing for threads without a browser.
 */
using System;
using OpenQA.Selenium;
using System.Threading;
using UBotPlugin;

internal sealed class ClickElementCommand : UBotPlugin.IUBotCommand
{
	public ClickElementCommand()
	{
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Selector", UBotPlugin.UBotType.String));
	}


	public string Category => "Hidden Commands > Html Handling";

	public string CommandName => "Select Random Option";

	public bool IsContainer => false;

	public System.Collections.Generic.IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

	public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.All;

	public void Execute(UBotPlugin.IUBotStudio iUBotStudio, System.Collections.Generic.Dictionary<string, string> dictionary)
	{
		int managedThreadId = Thread.CurrentThread.ManagedThreadId;
		if (!ThreadRegistry.HasBrowser(managedThreadId))
		{
			return;
		}

		IWebDriver driver = DriverRegistry.GetDriver(managedThreadId);

		// The selector text is passed unchanged to SelectorElementFinder, which decides how to
		// read it.
		string selector = dictionary["Selector"];
		// Failures in finding and clicking are both caught and written to ErrorLogger with the
		// thread id and the exception text, so Execute returns normally when either step throws.
		try
		{
			SelectorElementFinder.FindElement(driver, selector).Click();
		}
		catch (Exception ex)
		{
			ErrorLogger.Log(managedThreadId, "Something went wrong while trying to select a random option for selector " + ex);
		}
	}

	private readonly System.Collections.Generic.List<UBotPlugin.UBotParameterDefinition> parameterDefinitions = new System.Collections.Generic.List<UBotPlugin.UBotParameterDefinition>();
}
