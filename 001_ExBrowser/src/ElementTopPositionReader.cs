using ExBrowser.webdriver;

/// <summary>
/// Returns the Y coordinate of the found element's location, boxed as an int.
/// </summary>
internal sealed class ElementTopPositionReader : ScriptActionBase
{
    private ElementFinder _finder;

    public ElementTopPositionReader(ElementFinder finder)
    {
        _finder = finder;
    }

    protected override object ReadTop(IWebDriver driver, string selector, string argument)
    {
        return _finder.Find(driver, selector).Location.Y;
    }
}
