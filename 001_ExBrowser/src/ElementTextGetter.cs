using System.Globalization;
using System.Text.RegularExpressions;
using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;

/// <summary>
/// Reads the trimmed text of the element that a script returns for a located element and two
/// integer coordinates. A locator that does not match the pattern is rejected with an exception.
/// </summary>
internal sealed class ElementTextGetter : ScriptActionBase
{
    private ElementFinder elementFinder;

    public ElementTextGetter(ElementFinder elementFinder)
    {
        this.elementFinder = elementFinder;
    }

    private static Regex CreateLocatorRegex()
    {
        return new Regex(ResourceStringLoader.ResolveString(2017501338));
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string options)
    {
        string text = string.Empty;
        // This check runs before any parsing, so groups 1 to 3 exist in the match below.
        if (!ElementTextGetter.CreateLocatorRegex().IsMatch(locator))
        {
            throw new SeleniumException(ResourceStringLoader.ResolveString(2017501427));
        }
        // A second regex is built here to get the groups. The IsMatch check above guarantees that
        // this match succeeds.
        Match match = ElementTextGetter.CreateLocatorRegex().Match(locator);
        string id = match.Groups[1].Value;
        // int.Parse throws on values outside Int32; the result is then widened to long.
        long x = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
        long y = int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
        IWebElement webElement = this.elementFinder.FindElement(driver, id);
        // The script receives the element and both coordinates as its arguments, in this order.
        object obj = JavaScriptLibrary.ExecuteScript(driver, ResourceStringLoader.ResolveString(2017503037), new object[]
        {
            webElement,
            x,
            y
        });
        // Any non-element script result becomes the exception message.
        IWebElement webElement2 = obj as IWebElement;
        if (webElement2 != null)
        {
            text = webElement2.Text.Trim();
        }
        else
        {
            throw new SeleniumException(obj.ToString());
        }
        return text;
    }
}
