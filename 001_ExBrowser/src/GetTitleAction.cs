/*
 * Returns the current page title from the driver and ignores the locator and value.
 */
using OpenQA.Selenium;

internal sealed class GetTitleAction : ScriptActionBase
{
    protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
    {
        return driver.Title;
    }
}
