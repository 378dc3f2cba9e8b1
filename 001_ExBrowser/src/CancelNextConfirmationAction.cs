internal sealed class CancelNextConfirmationAction : ScriptActionBase
{
    private ConfirmationState target;

    public CancelNextConfirmationAction(ConfirmationState target)
    {
        this.target = target;
    }

    protected override object ExecuteSeleniumCommand(OpenQA.Selenium.IWebDriver driver, string locator, string value)
    {
        // Passes false to the shared ConfirmationState. The driver, locator and value are ignored.
        target.SetNextConfirmationState(false);
        return null;
    }
};
