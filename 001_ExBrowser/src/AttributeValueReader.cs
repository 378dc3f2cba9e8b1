/*
 * Reads one named attribute from every option the element finder selects in the live browser and
 * returns the values as a string array, in the order the wrapper yields the elements.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using OpenQA.Selenium;

internal sealed class AttributeValueReader : ScriptActionBase
{
    private ElementFinder elementFinder;
    private string attributeName;

    public AttributeValueReader(ElementFinder elementFinder, string attributeName)
    {
        this.elementFinder = elementFinder;
        this.attributeName = attributeName;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver browserInstance, string cachePath, string sourceCode)
    {
        SeleniumElementWrapper operation = new SeleniumElementWrapper(elementFinder, browserInstance, cachePath);
        ReadOnlyCollection<IWebElement> elements = operation.GetSelectedOptions();

        // An empty selection gives an empty array rather than null.
        List<string> attributes = new List<string>();

        foreach (IWebElement webElement in elements)
        {
            attributes.Add(webElement.GetAttribute(attributeName));
        }

        return attributes.ToArray();
    }
}
