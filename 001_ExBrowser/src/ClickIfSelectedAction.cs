/*
 * Clicks the located element only when it is currently selected. An unselected element is left as
 * it is, and the action always returns null.
 */
using OpenQA.Selenium;

internal sealed class ClickIfSelectedAction : ScriptActionBase
{
    private ElementFinder _finder;

    public ClickIfSelectedAction(ElementFinder finder)
    {
        this._finder = finder;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
    {
        IWebElement element = this._finder.FindElement(driver, locator);
        if (element.Selected)
        {
            element.Click();
        }
        return null;
    }
}
