/*
 * Host command that blocks the calling thread until an element matching a selector appears or
 * disappears on that thread's browser. It polls with Selenium's WebDriverWait up to a timeout in
 * seconds. Execute resolves the driver and the timeout, then hands over to WaitFor, which picks a
 * condition on the nested WaitState by the mode string. A timeout ends the wait silently; only
 * errors raised before the wait, such as an unparsable timeout, reach the thread's log.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;

internal sealed class WaitForElementPresenceCommand : UBotPlugin.IUBotCommand
{
    private readonly List<UBotPlugin.UBotParameterDefinition> _parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();

    public WaitForElementPresenceCommand()
    {
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017487752), UBotPlugin.UBotType.String));

        UBotPlugin.UBotParameterDefinition mode = new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017490387), UBotPlugin.UBotType.String);
        mode.Options = new string[] { ResourceStringLoader.ResolveString(2017490370), ResourceStringLoader.ResolveString(2017490383) };
        mode.DefaultValue = ResourceStringLoader.ResolveString(2017490370);
        _parameterDefinitions.Add(mode);

        // Timeout parameter, which Execute reads as whole seconds.
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017490265), UBotPlugin.UBotType.String)
        {
            DefaultValue = ResourceStringLoader.ResolveString(2017489983)
        });
    }

    public string Category => ResourceStringLoader.ResolveString(2017490353);

    public string CommandName => ResourceStringLoader.ResolveString(2017489960);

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
        string selector = parameters[ResourceStringLoader.ResolveString(2017487752)];
        try
        {
            // An empty timeout means 30 seconds; any other text goes through int.Parse. For
            // example, "10" waits up to 10 s, while "abc" throws FormatException, which is caught
            // and logged below.
            int timeout = parameters[ResourceStringLoader.ResolveString(2017490265)] != string.Empty
                ? int.Parse(parameters[ResourceStringLoader.ResolveString(2017490265)])
                : 30;
            WaitFor(driver, timeout, selector, parameters[ResourceStringLoader.ResolveString(2017490387)]);
        }
        catch (Exception ex)
        {
            ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017489929) + selector
                + ResourceStringLoader.ResolveString(2017480815) + Environment.NewLine + ex);
        }
    }

    private static void WaitFor(IWebDriver driver, int timeoutSeconds, string selector, string mode)
    {
        WaitState state = new WaitState();
        state.driver = driver;
        state.selector = selector;
        // Everything raised here is swallowed, including the timeout exception Until throws when
        // the condition never holds. The command therefore returns normally whether or not the
        // element reached the wanted state.
        try
        {
            // The value counts seconds only, so 90 becomes 1 min 30 s.
            TimeSpan timeout = new TimeSpan(0, 0, timeoutSeconds);
            WebDriverWait wait = new WebDriverWait(state.driver, timeout);
            // Mode strings that match neither option fall to the last branch, which waits for
            // presence just like the first.
            if (mode == ResourceStringLoader.ResolveString(2017490370))
            {
                wait.Until<bool>(state.ElementExists);
            }
            else if (mode == ResourceStringLoader.ResolveString(2017490383))
            {
                wait.Until<bool>(state.ElementMissing);
            }
            else
            {
                wait.Until<bool>(state.ElementFound);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Carries the driver and selector into the wait conditions. Each condition ignores the driver
    /// that Until passes in and uses the stored one.
    /// </summary>
    private sealed class WaitState
    {
        public IWebDriver driver;
        public string selector;

        internal bool ElementExists(IWebDriver webDriver)
        {
            return SelectorElementFinder.FindElement(driver, selector) != null;
        }

        internal bool ElementMissing(IWebDriver webDriver)
        {
            return SelectorElementFinder.FindElement(driver, selector) == null;
        }

        internal bool ElementFound(IWebDriver webDriver)
        {
            return SelectorElementFinder.FindElement(driver, selector) != null;
        }
    }
}
