/*
 * Script action that ignores the driver, selector and argument and returns whatever ReadValue on
 * the session given at construction yields at that moment.
 */
using OpenQA.Selenium;

internal sealed class FixedValueStep : ScriptActionBase
{
    private BrowserSession session;

    public FixedValueStep(BrowserSession session)
    {
        this.session = session;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string selector, string argument)
    {
        return this.session.ReadValue();
    }
}
