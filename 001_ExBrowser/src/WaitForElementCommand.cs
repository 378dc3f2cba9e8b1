/*
 * Polls the calling thread's browser until an element located by selector reaches the requested
 * Selected state or the timeout passes. Execute reads the timeout in seconds and hands off to
 * WaitForState, which runs a WebDriverWait. Every failure, including a non-numeric timeout and the
 * wait expiring, is swallowed, so the command returns the same way whether or not the state was
 * reached.
 */
using System;
using System.Collections.Generic;

using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using UBotPlugin;

/// <summary>
/// Waits until the element's Selected state matches the chosen option, using the calling thread's
/// driver.
/// </summary>
internal sealed class WaitForElementCommand : IUBotCommand
{
    private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public WaitForElementCommand()
    {
        parameterDefinitions.Add(new UBotParameterDefinition("Element", UBotType.String));
        UBotParameterDefinition ubotParameterDefinition = new UBotParameterDefinition("Select or deselect", UBotType.String);
        ubotParameterDefinition.Options = new string[] { "Select", "Deselect" };
        ubotParameterDefinition.DefaultValue = "Select";
        parameterDefinitions.Add(ubotParameterDefinition);
        parameterDefinitions.Add(new UBotParameterDefinition("Timeout (seconds)", UBotType.String)
        {
            DefaultValue = "30"
        });
    }

    public string Category
    {
        get
        {
            return "ExBrowser Wait Command";
        }
    }

    public string CommandName
    {
        get
        {
            return "Wait for Element Selection";
        }
    }

    public bool IsContainer
    {
        get
        {
            return false;
        }
    }

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions
    {
        get
        {
            return parameterDefinitions;
        }
    }

    public UBotVersion UBotVersion
    {
        get
        {
            return UBotVersion.Standard;
        }
    }

    public void Execute(IUBotStudio sender, Dictionary<string, string> parameters)
    {
        int managedThreadId = global::System.Threading.Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(managedThreadId))
        {
            return;
        }
        IWebDriver webDriver = DriverRegistry.GetDriver(managedThreadId);
        try
        {
            // Only an empty string gets the 30-second default; whitespace or other text fails
            // int.Parse and ends the command silently.
            int timeOut = (!(parameters["Timeout (seconds)"] != string.Empty)) ? 30 : int.Parse(parameters["Timeout (seconds)"]);
            WaitForState(webDriver, timeOut, parameters["Element"], parameters["Select or deselect"]);
        }
        catch (Exception)
        {
        }
    }

    private static void WaitForState(IWebDriver driver, int timeOut, string selector, string waitForType)
    {
        // The value is read as whole seconds, so "45" gives a 45-second wait.
        System.TimeSpan timeSpan = new System.TimeSpan(0, 0, timeOut);
        WebDriverWait webDriverWait = new WebDriverWait(driver, timeSpan);
        // Any value other than "Deselect" waits for Selected to become true. The element is looked
        // up again on every poll, so a replaced element is picked up.
        if (waitForType == "Select")
        {
            // The predicate ignores its wd argument and uses the captured driver, the same
            // instance the wait was built with. If the lookup throws NotFoundException,
            // WebDriverWait ignores it by default and keeps polling.
            webDriverWait.Until((IWebDriver wd) => SelectorElementFinder.FindElement(driver, selector).Selected);
        }
        else if (waitForType == "Deselect")
        {
            webDriverWait.Until((IWebDriver wd) => !SelectorElementFinder.FindElement(driver, selector).Selected);
        }
        else
        {
            webDriverWait.Until((IWebDriver wd) => SelectorElementFinder.FindElement(driver, selector).Selected);
        }
    }
}
