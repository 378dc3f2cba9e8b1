/*
 * Resolves the "Xpath" parameter through SelectorElementFinder on the driver registered for the
 * calling thread, then runs both hover steps inside one try block, so any failure is sent to
 * ErrorLogger with the xpath text.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using UBotPlugin;
using IWebElement = OpenQA.Selenium.IWebElement;

/// <summary>
/// Fires the element's onmouseover handler, if it has one, then moves the real pointer onto the
/// element.
/// </summary>
internal sealed class MouseOverCommand : UBotPlugin.IUBotCommand
{
	public MouseOverCommand()
	{
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Xpath", UBotPlugin.UBotType.String));
	}


	public string Category => "Hidden Commands > Html Handling";

	public string CommandName => "Mouse Over On";

	public bool IsContainer => false;

	public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

	public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.All;

	public void Execute(UBotPlugin.IUBotStudio iUBotStudio, Dictionary<string, string> dictionary)
	{
		int managedThreadId = Thread.CurrentThread.ManagedThreadId;
		if (!ThreadRegistry.HasBrowser(managedThreadId))
		{
			return;
		}

		// The driver is fetched with the same thread id that passed the HasBrowser check above.
		IWebDriver driver = DriverRegistry.GetDriver(managedThreadId);

		try
		{
			// An element with no onmouseover handler gets only the pointer move below.
			IWebElement element = SelectorElementFinder.FindElement(driver, dictionary["Xpath"]);
			((IJavaScriptExecutor) driver).ExecuteScript("if (arguments[0].onmouseover) arguments[0].onmouseover();", new object[]
			{
				element
			});
			// The 250 ms pause blocks the calling thread between the script call and the pointer
			// move, so every hover that gets this far takes at least that long, even when the
			// element has no handler.
			Thread.Sleep(250);
			new Actions(driver).MoveToElement(element).Perform();
		}
		catch (Exception ex)
		{
			// The log entry joins the message, the raw xpath text, a line break and the
			// exception's text into one string.
			ErrorLogger.Log(managedThreadId, string.Concat(
				new object[]
				{
					"Something went wrong while trying mouse over on element ",
					dictionary["Xpath"],
					" ." + Environment.NewLine, ex
				}));
		}
	}

	private readonly List<UBotPlugin.UBotParameterDefinition> parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();
}
