/*
 * Formats the value into a resource-string template and registers the result with the element
 * finder under the locator. It returns null and does not use the driver.
 */
using System.Globalization;
using OpenQA.Selenium;

internal sealed class SetValueAction : ScriptActionBase
{
    private ElementFinder _finder;

    public SetValueAction(ElementFinder finder)
    {
        this._finder = finder;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
    {
        string formatted = string.Format(CultureInfo.InvariantCulture, ResourceStringLoader.ResolveString(2017501095), value);
        this._finder.AddStrategy(locator, formatted);
        return null;
    }
}
