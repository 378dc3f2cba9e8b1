internal sealed class ClickElementAction : ScriptActionBase
{
    private readonly ElementFinder elementFinder;
    private readonly BrowserSession browserState;

    public ClickElementAction(BrowserSession browserState, ElementFinder elementFinder)
    {
        this.elementFinder = elementFinder;
        this.browserState = browserState;
    }

    /// <summary>
    /// EnsureActive runs before the lookup. A failed lookup or click propagates, because nothing is
    /// caught here.
    /// </summary>
    protected override object ExecuteSeleniumCommand(OpenQA.Selenium.IWebDriver driver, string locator, string value)
    {
        browserState.EnsureActive();
        elementFinder.FindElement(driver, locator).Click();
        return null;
    }
};
