/*
 * Returns the vertical page coordinate (Location.Y) of the element that the injected finder
 * resolves for the selector; the argument is ignored.
 */
using OpenQA.Selenium;

internal sealed class ElementTopPositionReader : ScriptActionBase
{
    private ElementFinder _finder;

    public ElementTopPositionReader(ElementFinder finder)
    {
        _finder = finder;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string selector, string argument)
    {
        return _finder.FindElement(driver, selector).Location.Y;
    }
}
