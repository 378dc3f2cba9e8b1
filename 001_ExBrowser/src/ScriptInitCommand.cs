/*
 * Runs one stored script in the page with no arguments. It ignores target and value and returns
 * null.
 */
using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;

// ReSharper disable once CheckNamespace
internal sealed class ScriptInitCommand : ScriptActionBase
{
    protected override object ExecuteSeleniumCommand(IWebDriver driver, string target, string value)
    {
        JavaScriptLibrary.ExecuteScript(driver, ResourceStringLoader.ResolveString(2017503484), new object[] { });
        return null;
    }
}
