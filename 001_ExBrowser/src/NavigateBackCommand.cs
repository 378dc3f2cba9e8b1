/*
 * A UBot command with no parameters that moves the current thread's browser back one page in its
 * history. It returns early when no browser is registered for the thread, and it logs, rather than
 * throws, any error from the navigation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;

sealed class NavigateBackCommand : IUBotCommand
{
    /// <summary>
    /// Stays empty, so the host sees a command with no inputs.
    /// </summary>
    private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();

    #region IUBotCommand 成员
    public void Execute(IUBotStudio studio, Dictionary<string, string> inputValues)
    {
        int threadid = Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(threadid))
        {
            return;
        }

        // The driver is fetched by the same managed thread id that was checked just above.
        OpenQA.Selenium.IWebDriver driver = DriverRegistry.GetDriver(threadid);
        try
        {
            driver.Navigate().Back();
        }
        catch (Exception exception)
        {
            // Only exceptions from Back are caught here; a failing GetDriver call would escape to
            // the host.
            ErrorLogger.Log(threadid, "goBack函数错误" + Environment.NewLine + exception);
        }
    }

    public string Category
    {
        get
        {
            return @"程序控制";
        }
    }

    public string CommandName
    {
        get
        {
            return "浏览器返回";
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
            return this._parameters;
        }
    }

    public UBotVersion UBotVersion
    {
        get
        {
            return UBotVersion.Standard;
        }
    }
    #endregion
}
