/*
 * A UBot command that sets a checkbox-like element in the current thread's browser to checked or
 * unchecked. It does nothing when no browser is registered for the thread. It finds the element by
 * the selector in the first parameter and clicks only when the element's selected state differs
 * from the one requested, so running it twice has the same effect as running it once. Click errors
 * are logged per thread rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;

sealed class ElementCheckCommand : IUBotCommand
{
    public ElementCheckCommand()
    {
        UBotParameterDefinition mElement = new UBotParameterDefinition(@"Required to operate elements", UBotType.String);
        UBotParameterDefinition mTick = new UBotParameterDefinition(@"Checked", UBotType.String);
        mTick.Options = new string[] { "Checked","Unchecked"};
        
        this._parameters.Add(mElement);
        this._parameters.Add(mTick);
    }

    private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();

    #region IUBotCommand 成员
    public void Execute(IUBotStudio studio, Dictionary<string, string> inputValues)
    {
        // The browser is looked up by managed thread id, so this command only finds the browser
        // when it runs on the thread that registered it.
        int threadid = Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(threadid))
        {
            return;
        }

        // This lookup sits outside the try block, so a failure to find the element goes to the
        // host instead of being logged.
        OpenQA.Selenium.IWebElement element = SelectorElementFinder.FindElement(DriverRegistry.GetDriver(threadid), inputValues["Required to operate elements"]);
        try
        {
            // Any value other than the two listed options leaves the element untouched.
            if(inputValues["Checked"]== "Checked" && !element.Selected)
            element.Click();
            if (inputValues["Checked"] == "Unchecked" && element.Selected)
                element.Click();
        }
        catch (Exception exception)
        {
            // The log entry includes the element's ToString text and the full exception text.
            ErrorLogger.Log(threadid, "CheckElement函数错误"+element + ResourceStringLoader.ResolveString(2017480815) + Environment.NewLine + exception);
        }
    }

    public string Category
    {
        get
        {
            return @"元素操作";
        }
    }

    public string CommandName
    {
        get
        {
            return  @"选框操作";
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
