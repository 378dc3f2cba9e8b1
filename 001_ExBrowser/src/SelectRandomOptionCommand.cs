/*
 * Picks one option at random from the select element that the "Xpath" parameter finds in the
 * calling thread's browser, and selects it by its value attribute.
 */
using System;
using OpenQA.Selenium.Support.UI;
using System.Threading;
using OpenQA.Selenium;
using UBotPlugin;
using IWebElement = OpenQA.Selenium.IWebElement;

internal sealed class SelectRandomOptionCommand : UBotPlugin.IUBotCommand
{
	public SelectRandomOptionCommand()
	{
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Xpath", UBotPlugin.UBotType.String));
	}


	public string Category => "Hidden Commands > Html Handling";

	public string CommandName => "Select Random Option By Xpath";

	public bool IsContainer => false;

	public System.Collections.Generic.IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

	public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.All;

	public void Execute(UBotPlugin.IUBotStudio iUBotStudio, System.Collections.Generic.Dictionary<string, string> dictionary)
	{
		System.Random random = new System.Random();
		int managedThreadId = Thread.CurrentThread.ManagedThreadId;
		if (!ThreadRegistry.HasBrowser(managedThreadId))
		{
			return;
		}

		// The lookup runs before the try block, so a failure to find the element leaves Execute
		// instead of being logged.
		IWebElement element = SelectorElementFinder.FindElement(DriverRegistry.GetDriver(managedThreadId), dictionary["Xpath"]);
		try
		{
			// SelectElement throws for an element that is not a select tag, and that exception is
			// logged below. An empty option list returns with nothing selected.
			SelectElement selectElement = new SelectElement(element);
		    if (selectElement.Options.Count == 0)
		        return;
			// The upper bound of Next is exclusive, so with three options the index is 0, 1 or 2.
			IWebElement option = selectElement.Options[random.Next(0, selectElement.Options.Count)];
			selectElement.SelectByValue(option.GetAttribute("value"));
		}
		catch (Exception ex)
		{
			// The element object itself is joined into the message, not the xpath text, so the log
			// shows its ToString form.
			ErrorLogger.Log(managedThreadId, string.Concat(new object[]
			{
				"Something went wrong while trying to select a random option for element with xpath ",
				element,
				" ." + Environment.NewLine,
				ex
			}));
		}
	}

	private readonly System.Collections.Generic.List<UBotPlugin.UBotParameterDefinition> parameterDefinitions = new System.Collections.Generic.List<UBotPlugin.UBotParameterDefinition>();
}
