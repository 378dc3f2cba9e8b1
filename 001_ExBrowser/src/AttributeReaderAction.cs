/*
 * Reads a named attribute from the first selected option of the element that the locator finds,
 * through the ScriptActionBase command hook.
 */
using System.Collections.ObjectModel;
using OpenQA.Selenium;
using Selenium;

internal sealed class AttributeReaderAction : ScriptActionBase
{
    private ElementFinder _finder;
    private string _attributeName;

    public AttributeReaderAction(ElementFinder finder, string attributeName)
    {
        this._finder = finder;
        this._attributeName = attributeName;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
    {
        SeleniumElementWrapper wrapper = new SeleniumElementWrapper(this._finder, driver, locator);
        ReadOnlyCollection<IWebElement> options = wrapper.GetSelectedOptions();
        // With no selected option there is nothing to read, so it throws with the locator appended
        // to the message.
        if (options.Count == 0)
        {
            throw new SeleniumException(ResourceStringLoader.ResolveString(2017501781) + locator);
        }
        return options[0].GetAttribute(this._attributeName);
    }
}
