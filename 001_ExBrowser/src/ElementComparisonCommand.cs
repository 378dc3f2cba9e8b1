/*
 * Finds two elements by locator and returns the boolean result of a stored script called with both
 * elements as arguments.
 */
using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;

// ReSharper disable once CheckNamespace
internal sealed class ElementComparisonCommand : ScriptActionBase
{
    private readonly ElementFinder _elementFinder;

    public ElementComparisonCommand(ElementFinder elementFinder)
    {
        _elementFinder = elementFinder;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string firstLocator, string secondLocator)
    {
        // Both lookups run before the script does. A non-boolean script result makes the bool cast
        // throw.
        IWebElement firstElement = _elementFinder.FindElement(driver, firstLocator);
        IWebElement secondElement = _elementFinder.FindElement(driver, secondLocator);
        bool result = (bool)JavaScriptLibrary.ExecuteScript(driver, ResourceStringLoader.ResolveString(2017502906), new object[] { firstElement, secondElement });
        return result;
    }
}
