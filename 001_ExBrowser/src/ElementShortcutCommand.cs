/*
 * Defines a host command that acts on the browser of the calling thread. It can first locate an
 * element by selector, run a script on it, hover over it and click it. It then sends two
 * Control-key combinations to that element, or to the focused element. The thread's managed id is
 * the key into ThreadRegistry and DriverRegistry, so a thread with no registered browser makes the
 * command a no-op. Failures during the key sequence go to the per-thread log and are not thrown to
 * the host.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

internal sealed class ElementShortcutCommand : UBotPlugin.IUBotCommand
{
    /// <summary>
    /// Built once in the constructor and read by the host through ParameterDefinitions. Execute
    /// looks up the same resource key in its parameters dictionary.
    /// </summary>
    private readonly List<UBotPlugin.UBotParameterDefinition> _parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();

    public ElementShortcutCommand()
    {
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017486374), UBotPlugin.UBotType.String));
    }

    public string Category => ResourceStringLoader.ResolveString(2017485568);

    public string CommandName => ResourceStringLoader.ResolveString(2017486338);

    public bool IsContainer => false;

    public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => _parameterDefinitions;

    public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.Standard;

    public void Execute(UBotPlugin.IUBotStudio uBotStudio, Dictionary<string, string> parameters)
    {
        int threadId = Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(threadId))
        {
            return;
        }

        IWebDriver driver = DriverRegistry.GetDriver(threadId);
        // The focused element is the default target; it is replaced only when the selector is not
        // empty.
        IWebElement element = driver.SwitchTo().ActiveElement();
        string selector = parameters[ResourceStringLoader.ResolveString(2017486374)];
        try
        {
            if (selector != string.Empty)
            {
                element = SelectorElementFinder.FindElement(driver, selector);
                ((IJavaScriptExecutor)driver).ExecuteScript(ResourceStringLoader.ResolveString(2017485051), new object[] { element });
                // Each step is followed by a fixed pause: 250 ms after the script, the hover and
                // the click, and 100 ms after each key combination.
                Thread.Sleep(250);
                new Actions(driver).MoveToElement(element).Perform();
                Thread.Sleep(250);
                element.Click();
                Thread.Sleep(250);
            }
            element.SendKeys(Keys.Control + ResourceStringLoader.ResolveString(2017486419));
            Thread.Sleep(100);
            element.SendKeys(Keys.Control + ResourceStringLoader.ResolveString(2017486427));
            Thread.Sleep(100);
        }
        catch (Exception ex)
        {
            // The selector, which may be empty, and the full exception text go to the thread's
            // log; the host sees no error.
            ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017486403) + selector
                + ResourceStringLoader.ResolveString(2017480815) + Environment.NewLine + ex);
        }
    }
}
