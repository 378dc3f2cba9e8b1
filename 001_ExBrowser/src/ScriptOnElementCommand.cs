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
