/*
 * Runs a resolved script through Selenium's JavaScriptLibrary with two arguments: the element that
 * ElementFinder locates from the locator, and the given value. It always returns null.
 */
using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;

internal sealed class ElementValueScript : ScriptActionBase {
    private readonly ElementFinder elementFinder;


    public ElementValueScript(ElementFinder finder) {
        elementFinder = finder;
    }

    protected override object ExecuteSeleniumCommand(OpenQA.Selenium.IWebDriver driver, string locator, string value) {
        global::Selenium.Internal.SeleniumEmulation.JavaScriptLibrary.ExecuteScript(driver, ResourceStringLoader.ResolveString(2017500723), new object[] {elementFinder.FindElement(driver, locator), value});
        return null;
    }
}
