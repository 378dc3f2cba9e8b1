using ExBrowser.webdriver;

internal sealed class GetTitleAction : ScriptActionBase
{
    protected override object Perform(IWebDriver driver, string locator, string value)
    {
        return driver.Title;
    }
}
