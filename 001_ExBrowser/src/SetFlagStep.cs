/*
 * A script action that ignores driver, target and value, calls SetVisible(true) on its StateFlags
 * and returns null.
 */
using OpenQA.Selenium;

internal sealed class SetFlagStep : ScriptActionBase
{
    private StateFlags flags;

    public SetFlagStep(StateFlags flags)
    {
        this.flags = flags;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string target, string value)
    {
        flags.SetVisible(true);
        return null;
    }
}
