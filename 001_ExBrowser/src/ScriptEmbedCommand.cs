/*
 * Finds an element by locator and passes it to a named function in the embedded HTML utilities
 * script. The value argument is unused and nothing is returned.
 */
using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;

// ReSharper disable once CheckNamespace
internal sealed class ScriptEmbedCommand : ScriptActionBase
{
    private readonly ElementFinder _elementFinder;

    public ScriptEmbedCommand(ElementFinder elementFinder)
    {
        _elementFinder = elementFinder;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
    {
        JavaScriptLibrary.CallEmbeddedHtmlUtilities(driver, ResourceStringLoader.ResolveString(2017502818), _elementFinder.FindElement(driver, locator), new object[0]);

        return null;
    }
}
