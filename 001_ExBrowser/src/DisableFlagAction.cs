/*
 * When run, turns off the active flag of the given StateFlags instance, ignores driver, locator
 * and value, and returns null.
 */
using OpenQA.Selenium;

internal sealed class DisableFlagAction : ScriptActionBase
{
    private StateFlags _flags;

    public DisableFlagAction(StateFlags flags)
    {
        this._flags = flags;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
    {
        this._flags.SetActive(false);
        return null;
    }
}
