/*
 * Host command that types its text parameter into an element on the calling thread's browser. The
 * target is the element found by the selector parameter, or the focused element when the selector
 * is empty. Threads with no registered browser return at once, and failures while sending keys are
 * logged for the thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;

internal sealed class SendTextCommand : UBotPlugin.IUBotCommand
{
    private readonly List<UBotPlugin.UBotParameterDefinition> _parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();

    public SendTextCommand()
    {
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017484915), UBotPlugin.UBotType.String));
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017486926), UBotPlugin.UBotType.String));
    }

    public string Category => ResourceStringLoader.ResolveString(2017486900);

    public string CommandName => ResourceStringLoader.ResolveString(2017487009);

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
        string selector = parameters[ResourceStringLoader.ResolveString(2017484915)];
        // The check compares with string.Empty, so a selector made only of spaces is still passed
        // to SelectorElementFinder. This lookup sits outside the try below.
        IWebElement element = selector != string.Empty
            ? SelectorElementFinder.FindElement(driver, selector)
            : driver.SwitchTo().ActiveElement();
        try
        {
            element.SendKeys(parameters[ResourceStringLoader.ResolveString(2017486926)]);
        }
        catch (Exception ex)
        {
            // The logged text names the selector, which is empty when the focused element was
            // used.
            ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017487003) + selector
                + ResourceStringLoader.ResolveString(2017480815) + Environment.NewLine + ex);
        }
    }
}
