/*
 * Runs a prepared script in the browser against one located element and passes a stored value as a
 * second argument.
 */
using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;

sealed class ElementScriptAction : ScriptActionBase
{
    private ElementFinder finder;
    private string script;
    private string value;

    public ElementScriptAction(ElementFinder elementFinder, string scriptValue)
    {
        finder = elementFinder;
        value = scriptValue;
        // Builds the script once, from a resolved prefix, a library script looked up by name and a
        // resolved suffix. ExecuteSeleniumCommand then returns null.
        script = ResourceStringLoader.ResolveString(2017502117) + JavaScriptLibrary.GetSeleniumScript(ResourceStringLoader.ResolveString(2017501877)) + ResourceStringLoader.ResolveString(2017501864);
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string optionLocator)
    {
        var element = finder.FindElement(driver, locator);
        JavaScriptLibrary.ExecuteScript(driver, script, element, value);

        return null;
    }
}
