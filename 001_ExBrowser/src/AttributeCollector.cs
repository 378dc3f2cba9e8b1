/*
 * Finds elements by a resolved XPath and returns, as a string array, one attribute of each element
 * whose other attribute, upper-cased, equals a resolved string.
 */
using OpenQA.Selenium;
using System.Collections.ObjectModel;
using System.Collections.Generic;

internal sealed class AttributeCollector : ScriptActionBase
{
    protected override object ExecuteSeleniumCommand(IWebDriver driver, string target, string value)
    {
        var xpath = ResourceStringLoader.ResolveString(2017501900);
        ReadOnlyCollection<IWebElement> links = driver.FindElements(By.XPath(xpath));
        var final = new List<string>();
        foreach (var element in links)
        {
            // Only the attribute side is upper-cased, so this can match only if the resolved
            // constant itself has no lower-case letters.
            if (element.GetAttribute(ResourceStringLoader.ResolveString(2017512665)).ToUpperInvariant() == ResourceStringLoader.ResolveString(2017501440))
            {
                final.Add(element.GetAttribute(ResourceStringLoader.ResolveString(2017475278)));
            }
        }
        return final.ToArray();
    }
}
