using OpenQA.Selenium;

internal sealed class BusyOverlayAction : ScriptActionBase
{
    public BusyOverlayAction(StateFlags windowDomain)
    {
        this.windowDomain = windowDomain;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string options)
    {
        // Only sets the lock; nothing here clears it. The action returns null.
        this.windowDomain.SetLocked(true);
        return null;
    }

    private StateFlags windowDomain;
}
