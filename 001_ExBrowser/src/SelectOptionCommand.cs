/*
 * Host command that picks an option in a select element on the calling thread's browser. It
 * locates the element by a selector and chooses by visible text, by value or by numeric index,
 * according to a mode parameter. It does nothing for a thread with no registered browser, and
 * selection failures are written to the thread's log instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium;

internal sealed class SelectOptionCommand : UBotPlugin.IUBotCommand
{
    private readonly List<UBotPlugin.UBotParameterDefinition> _parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();

    public SelectOptionCommand()
    {
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017485401), UBotPlugin.UBotType.String));
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017485544), UBotPlugin.UBotType.String));

        // Offers three choices, and the first, which Execute maps to selection by text, is the
        // default. Execute compares the incoming mode string against these same resource strings.
        UBotPlugin.UBotParameterDefinition mode = new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017485523), UBotPlugin.UBotType.String);
        mode.Options = new string[]
        {
            ResourceStringLoader.ResolveString(2017485508),
            ResourceStringLoader.ResolveString(2017485108),
            ResourceStringLoader.ResolveString(2017485088)
        };
        mode.DefaultValue = ResourceStringLoader.ResolveString(2017485508);
        _parameterDefinitions.Add(mode);
    }

    public string Category => ResourceStringLoader.ResolveString(2017485568);

    public string CommandName => ResourceStringLoader.ResolveString(2017485100);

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

        // The element lookup happens before the try, and its result is what the error message
        // later prints.
        IWebElement element = SelectorElementFinder.FindElement(DriverRegistry.GetDriver(threadId), parameters[ResourceStringLoader.ResolveString(2017485401)]);
        string value = parameters[ResourceStringLoader.ResolveString(2017485544)];
        string mode = parameters[ResourceStringLoader.ResolveString(2017485523)];
        try
        {
            SelectElement select = new SelectElement(element);
            // A mode that matches none of the three strings selects nothing and logs nothing.
            if (mode == ResourceStringLoader.ResolveString(2017485508))
            {
                // Passing false asks Selenium for an exact text match, not a partial one.
                select.SelectByText(value, false);
            }
            else if (mode == ResourceStringLoader.ResolveString(2017485108))
            {
                select.SelectByValue(value);
            }
            else if (mode == ResourceStringLoader.ResolveString(2017485088))
            {
                try
                {
                    // Index mode parses the value text, so "2" picks the third option. A
                    // non-numeric value or a failed selection logs a fixed message instead of the
                    // exception.
                    int index = int.Parse(value);
                    select.SelectByIndex(index);
                }
                catch (Exception)
                {
                    ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017485069));
                }
            }
        }
        catch (Exception ex)
        {
            // The element object, not the selector, is added to the message, followed by the full
            // exception.
            ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017485246) + element
                + ResourceStringLoader.ResolveString(2017480815) + Environment.NewLine + ex);
        }
    }
}
