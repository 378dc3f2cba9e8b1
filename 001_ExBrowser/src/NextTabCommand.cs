/*
 * Defines a UBot command, shown as Swap Frames, that takes no parameters and sends Ctrl+Tab to the
 * page body of the calling thread's browser. It leaves any frame first so that the body found is
 * the top-level document's, then pauses briefly; errors during the key press are logged for that
 * thread.
 */
using System.Collections.Generic;

using OpenQA.Selenium;
using UBotPlugin;

internal sealed class NextTabCommand : IUBotCommand
{
    private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public NextTabCommand()
    {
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
            return "Swap Frames";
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
        // This runs before the try, so a failure here propagates instead of being logged.
        webDriver.SwitchTo().DefaultContent();
        try
        {
            webDriver.FindElement(By.TagName("body")).SendKeys(Keys.Control + Keys.Tab);
            // The 250 ms pause runs only after the keys were sent, giving the browser time to act
            // before the next command.
            global::System.Threading.Thread.Sleep(250);
        }
        catch (global::System.Exception ex)
        {
            ErrorLogger.Log(managedThreadId, "Swap Frames command failed:" + global::System.Environment.NewLine + ex);
        }
    }
}
