using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;

internal sealed class ScriptOnElementCommand : ScriptActionBase
{
    private ElementFinder elementFinder;

    public ScriptOnElementCommand(ElementFinder dm)
    {
        elementFinder = dm;
    }

    /// <summary>
    /// command is the element locator. The || also falls back to textContent when innerText is an
    /// empty string.
    /// </summary>
    protected override object ExecuteSeleniumCommand(IWebDriver driver, string command, string e)
    {
        IWebElement we = elementFinder.FindElement(driver, command);
        return JavaScriptLibrary.ExecuteScript(driver, "return (arguments[0].innerText || arguments[0].textContent)", new object[] { we });
    }
}

internal sealed class SetTimeoutCommand : ScriptActionBase
{
    private TimedDriverInvoker invoker;

    public SetTimeoutCommand(TimedDriverInvoker h)
    {
        invoker = h;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string waitTime, string e)
    {
        // The sentinel maps to int.MaxValue ms, about 24.8 days. Other values must be
        // invariant-culture integer milliseconds; anything else throws from int.Parse to the
        // caller.
        if (waitTime == "ExBrowser.NoTimeout")
        {
            invoker.SetTimeoutMilliseconds(int.MaxValue);
        }
        else
        {
            invoker.SetTimeoutMilliseconds(int.Parse(waitTime, System.Globalization.CultureInfo.InvariantCulture));
        }
        return null;
    }
}
