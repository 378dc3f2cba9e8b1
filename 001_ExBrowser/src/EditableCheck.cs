using OpenQA.Selenium;

internal sealed class EditableCheck : ScriptActionBase
{
    private ElementFinder elementFinder;

    public EditableCheck(ElementFinder elementFinder)
    {
        this.elementFinder = elementFinder;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string options)
    {
        IWebElement element = this.elementFinder.FindElement(driver, locator);
        string tagName = element.TagName.ToUpperInvariant();
        // The tag is upper-cased invariantly before comparing. Only the first tag reads the
        // attribute, and one particular value of it counts as unset.
        bool isEditableTag = tagName == ResourceStringLoader.ResolveString(2017502802) || tagName == ResourceStringLoader.ResolveString(2017502814);
        string readOnly = string.Empty;
        if (tagName == ResourceStringLoader.ResolveString(2017502802))
        {
            readOnly = element.GetAttribute(ResourceStringLoader.ResolveString(2017502795));
            if (readOnly != null && readOnly == ResourceStringLoader.ResolveString(2017479715))
            {
                readOnly = string.Empty;
            }
        }
        // The non-short-circuit & always queries Enabled.
        return element.Enabled & isEditableTag && string.IsNullOrEmpty(readOnly);
    }
}
