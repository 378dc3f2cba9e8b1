/*
 * Moves the mouse over a page element, found by a selector, in the browser bound to the calling
 * thread. Execute finds the element through SelectorElementFinder, scrolls it into view with
 * JavaScript, waits briefly and then performs a Selenium hover action. A failure in any of those
 * steps is logged through ErrorLogger under the thread id instead of being thrown.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System;
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;

internal sealed class HoverElementCommand : IUBotCommand
{
    private readonly List<UBotParameterDefinition> parameters = new List<UBotParameterDefinition>();

    public HoverElementCommand()
    {
        // Execute reads its argument under this same name, "Selector", so the two names must stay
        // identical.
        this.parameters.Add(new UBotParameterDefinition("Selector", 0));
    }

    public string Category
    {
        get
        {
            return "ExBrowser";
        }
    }

    public string CommandName
    {
        get
        {
            return "Hover Over";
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
            return this.parameters;
        }
    }

    public UBotVersion UBotVersion
    {
        get
        {
            return 0;
        }
    }

    public void Execute(IUBotStudio commandService, Dictionary<string, string> arguments)
    {
        int currentManagedThreadId = Thread.CurrentThread.ManagedThreadId;

        // Does nothing unless ThreadRegistry.HasBrowser accepts this thread id.
        if (!ThreadRegistry.HasBrowser(currentManagedThreadId))
        {
            return;
        }

        OpenQA.Selenium.IWebDriver browser = DriverRegistry.GetDriver(currentManagedThreadId);

        try
        {
            IWebElement element = SelectorElementFinder.FindElement(browser, arguments["Selector"]);
            ((IJavaScriptExecutor)browser).ExecuteScript("arguments[0].scrollIntoView(true);", new object[] { element });

            // The hover runs only after scrollIntoView has returned and this 250 ms pause has
            // passed, so it targets the element at its scrolled position.
            System.Threading.Thread.Sleep(250);
            Actions hover = new Actions(browser);
            hover.MoveToElement(element).Perform();

        }
        catch (Exception ex)
        {
            // The message mentions only scrolling, but this handler also catches failures from a
            // missing Selector argument, from finding the element and from the hover itself.
            ErrorLogger.Log(currentManagedThreadId, "Failed to scroll the element into view." + Environment.NewLine + ex.ToString());
        }
    }
}
