/*
 * Sets the timeout of the given TimedDriverInvoker from a millisecond string, treating
 * "ExBrowser.NoTimeout" as int.MaxValue; other values are parsed with the invariant culture, so a
 * non-number throws.
 */
using OpenQA.Selenium;

internal sealed class SetTimeoutCommand : ScriptActionBase
{
    private TimedDriverInvoker invoker;

    public SetTimeoutCommand(TimedDriverInvoker h)
    {
        invoker = h;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string waitTime, string e)
    {
        if (waitTime == "ExBrowser.NoTimeout")
        {
            invoker.SetTimeoutMilliseconds(int.MaxValue);
        }
        else
        {
            invoker.SetTimeoutMilliseconds(int.Parse(waitTime, System.Globalization.CultureInfo.InvariantCulture));
        }
        return null;
    }
}
