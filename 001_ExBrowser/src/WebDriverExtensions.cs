/*
 * Reads attribute values from elements on the page a Selenium driver shows, choosing how to find
 * those elements from the form of the attribute string. GetAttributeValues dispatches on prefixes
 * for plain XPath forms and on the slash-delimited form. A regex splits that form into a select
 * attribute, a mode and a value, then routes to an equality match, a regex match on an attribute
 * or a regex match on tag names. Every finder except FindAttributeInnerTextViaXPath also descends
 * recursively into frames with nested set true, switching the driver into each frame and back, so
 * the driver's current frame changes during a call and exceptions inside a frame are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using OpenQA.Selenium;

internal static class WebDriverExtensions
{
    /// <summary>
    /// Here the selector argument names the attribute read from each matched element, and attribute
    /// chooses the elements. Prefixes are tested in order. xpath:, innerxpath: and innerhtml|xpath:
    /// behave alike and search frames, while inner: reads from the current document only.
    /// innerhtml|xpath: is not caught by the innerhtml: test because it has '|' where that prefix
    /// has ':'. Any other string throws.
    /// </summary>
    public static List<string> GetAttributeValues(this IWebDriver driver, string attribute, string selector)
    {
        if (attribute.StartsWith("/") && attribute.EndsWith("/"))
        {
            return FindAttributeValueViaRegex(driver, attribute, selector);
        }
        if (attribute.StartsWith("xpath:"))
        {
            // The counts removed match the prefix lengths: 6 for xpath: and inner:, 11 for
            // innerxpath:, 16 for innerhtml|xpath:.
            attribute = attribute.Remove(0, 6);
            return FindAttributeValueViaXPathWithNested(driver, selector, By.XPath(attribute), false);
        }
        if (attribute.StartsWith("inner:"))
        {
            attribute = attribute.Remove(0, 6);
            return FindAttributeInnerTextViaXPath(driver, selector, By.XPath(attribute));
        }
        if (attribute.StartsWith("innerxpath:"))
        {
            attribute = attribute.Remove(0, 11);
            return FindAttributeValueViaXPathWithNested(driver, selector, By.XPath(attribute), false);
        }
        if (attribute.StartsWith("innerhtml:"))
        {
            throw new Exception("This selector-type is not implemented.");
        }
        if (attribute.StartsWith("innerhtml|xpath:"))
        {
            attribute = attribute.Remove(0, 16);
            return FindAttributeValueViaXPathWithNested(driver, selector, By.XPath(attribute), false);
        }

        throw new Exception("This selector-type is not implemented.");
    }

    private static List<string> FindAttributeValueViaRegex(this IWebDriver driver, string attribute, string selector)
    {
        // The groups are greedy, so extra slashes fall into the first group: /a/b/c/d/ gives a/b,
        // c and d. A string with fewer than four slashes does not match and throws.
        var regex = new Regex(@"/(.*)/(.*)/(.*)/", RegexOptions.IgnoreCase);
        var matches = regex.Match(attribute);
        if (!matches.Success || matches.Groups.Count != 4)
        {
            throw new Exception("Malformed Regex.");
        }
        // The middle group picks the mode by exact, case-sensitive comparison: xpath and regex
        // both build a regex from the third group, while anything else does a plain equality or
        // XPath lookup with it.
        string selectorAttr = matches.Groups[2].ToString();
        switch (selectorAttr)
        {
            case "xpath":
                return FindAttributeValueViaXPathRegex(driver, matches.Groups[1].ToString(), matches.Groups[3].ToString(),
                    selector);
            case "regex":
                return FindAttributeValueViaXPathRegexRegex(driver, matches.Groups[1].ToString(), matches.Groups[3].ToString(),
                    selector);
            default:
                return FindAttributeValueViaRegexViaSimple(driver, matches.Groups[1].ToString(), matches.Groups[3].ToString(),
                    selector);
        }
    }

    /// <summary>
    /// selectAttribute names what to compare and selectorValue is the wanted value; attribute is
    /// what gets read.
    /// </summary>
    private static List<string> FindAttributeValueViaRegexViaSimple(this IWebDriver driver, string selectAttribute, string selectorValue,
        string attribute)
    {
        switch (selectAttribute)
        {
            // These cases scan every element that has any attribute and compare in C# with string
            // equality, so matching is exact and case-sensitive; an element lacking the attribute
            // yields null and never matches.
            case "data":
                return FindDataAttributeValueViaAttributeRegex(driver, ResourceStringLoader.ResolveString(2017487673), attribute,
                    selectorValue, By.XPath("//*[@*]"), false);
            case "id":
                return FindDataAttributeValueViaAttributeRegex(driver, "id", attribute, selectorValue, By.XPath("//*[@*]"), false);
            case "name":
                return FindDataAttributeValueViaAttributeRegex(driver, "name", attribute, selectorValue, By.XPath("//*[@*]"), false);
            case "src":
                return FindDataAttributeValueViaAttributeRegex(driver, "src", attribute, selectorValue, By.XPath("//*[@*]"), false);
            // tag uses the value as a tag name; any other attribute name is built into an XPath
            // equality test on that attribute.
            case "tag":
                return FindAttributeValueViaXPathWithNested(driver, attribute, By.TagName(selectorValue), false);
            default:
                return FindAttributeValueViaXPathWithNested(driver, attribute,
                    By.XPath(@"//*[@" + selectAttribute + @"='" + selectorValue + @"']"), false);
        }
    }

    private static List<string> FindAttributeValueViaXPathRegex(this IWebDriver driver, string selectAttribute, string selectorValue,
        string attribute)
    {
        // Doubled backslashes are collapsed first, so \\d+ becomes \d+. The ^.* prefix anchors at
        // the start of the string, and because . skips line feeds, the pattern must match within
        // the first line of the value.
        selectorValue = @"^.*" + selectorValue.Replace(@"\\", @"\");
        var selectRegex = new Regex(selectorValue, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        switch (selectAttribute)
        {
            case "data":
                return FindAttributeValueViaAttributeRegex(driver, selectRegex, ResourceStringLoader.ResolveString(2017487673),
                    attribute, By.XPath("//*[@*]"), false);
            case "id":
                return FindAttributeValueViaAttributeRegex(driver, selectRegex, "id", attribute, By.XPath("//*[@*]"), false);
            case "name":
                return FindAttributeValueViaAttributeRegex(driver, selectRegex, "name", attribute, By.XPath("//*[@*]"), false);
            case "src":
                return FindAttributeValueViaAttributeRegex(driver, selectRegex, "src", attribute, By.XPath("//*[@*]"), false);
            // tag tests the regex against each element's TagName over all elements, rather than
            // against an attribute.
            case "tag":
                return FindTagAttributeValueViaAttributeRegex(driver, selectRegex, attribute,
                    By.XPath("//*"), false);
            default:
                return FindAttributeValueViaAttributeRegex(driver, selectRegex, selectAttribute, attribute,
                    By.XPath(@"//*[@" + selectAttribute + ResourceStringLoader.ResolveString(2017463815)), false);
        }
    }

    private static List<string> FindAttributeValueViaXPathRegexRegex(this IWebDriver driver, string attribute, string selectorValue,
        string scraping)
    {
        // Same dispatch as FindAttributeValueViaXPathRegex, but the pattern is used without
        // collapsing backslashes; here attribute selects and scraping is what gets read.
        selectorValue = @"^.*" + selectorValue;
        var selectRegex = new Regex(selectorValue, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        switch (attribute)
        {
            case "data":
                return FindAttributeValueViaAttributeRegex(driver, selectRegex, ResourceStringLoader.ResolveString(2017487673),
                    scraping, By.XPath("//*[@*]"), false);
            case "id":
                return FindAttributeValueViaAttributeRegex(driver, selectRegex, "id", scraping, By.XPath("//*[@*]"), false);
            case "name":
                return FindAttributeValueViaAttributeRegex(driver, selectRegex, "name", scraping, By.XPath("//*[@*]"), false);
            case "src":
                return FindAttributeValueViaAttributeRegex(driver, selectRegex, "src", scraping, By.XPath("//*[@*]"), false);
            case "tag":
                return FindTagAttributeValueViaAttributeRegex(driver, selectRegex, scraping,
                    By.XPath("//*"), false);
            default:
                return FindAttributeValueViaAttributeRegex(driver, selectRegex, attribute, scraping,
                    By.XPath(@"//*[@" + attribute + ResourceStringLoader.ResolveString(2017463815)), false);
        }
    }

    /// <summary>
    /// Values are gathered from the current document first, then from each frame and then each
    /// iframe, recursing with nested true so frames inside frames are searched too. GetAttribute
    /// results are added as returned, null included. Both frame lists are taken before any switch.
    /// </summary>
    private static List<string> FindAttributeValueViaXPathWithNested(this IWebDriver driver, string attribute, By by, bool nested)
    {
        var returnVal = new List<string>();
        var elements = driver.FindElements(by);
        foreach (var element in elements)
        {
            returnVal.Add(element.GetAttribute(attribute));
        }
        //Also search in child frames
        var frames = driver.FindElements(By.TagName("frame")).ToList();
        var iframes = driver.FindElements(By.TagName("iframe")).ToList();
        foreach (var frame in frames)
        {
            try
            {
                var subresults = driver.SwitchTo().Frame(frame).FindAttributeValueViaXPathWithNested(attribute, by, true);
                returnVal.AddRange(subresults);
            }
            catch (Exception)
            {
                // ignored
            }
            // A recursive call returns to its parent frame and the top-level call returns to the
            // top document, so the next frame element is looked up in the document that holds it.
            // This sits outside the try, so a frame that throws loses only its own results.
            if (nested)
            {
                driver.SwitchTo().ParentFrame();
            }
            else
            {
                driver.SwitchTo().DefaultContent();
            }
        }
        foreach (var frame in iframes)
        {
            try
            {
                var subresults = driver.SwitchTo().Frame(frame).FindAttributeValueViaXPathWithNested(attribute, by, true);
                returnVal.AddRange(subresults);
            }
            catch (Exception)
            {
                // ignored
            }
            if (nested)
            {
                driver.SwitchTo().ParentFrame();
            }
            else
            {
                driver.SwitchTo().DefaultContent();
            }
        }
        return returnVal;
    }

    /// <summary>
    /// Despite the name, it reads an attribute, not inner text, and looks only in the current
    /// document: no frames are searched and the driver's frame is left unchanged.
    /// </summary>
    private static List<string> FindAttributeInnerTextViaXPath(this IWebDriver driver, string attribute, By by)
    {
        var returnVal = new List<string>();
        var elements = driver.FindElements(by);
        foreach (var element in elements)
        {
            returnVal.Add(element.GetAttribute(attribute));
        }
        return returnVal;
    }

    /// <summary>
    /// Compares with string equality, not a regex. Only frame elements are descended into here;
    /// iframes are not searched, unlike in FindAttributeValueViaXPathWithNested.
    /// </summary>
    private static List<string> FindDataAttributeValueViaAttributeRegex(this IWebDriver driver, string selectAttribute,
        string attribute, string selectorValue, By @by, bool nested)
    {
        var returnVal = new List<string>();
        foreach (var element in driver.FindElements(by))
        {
            if (element.GetAttribute(selectAttribute) == selectorValue)
            {
                returnVal.Add(element.GetAttribute(attribute));
            }
        }
        //Also search in child frames
        var frames = driver.FindElements(By.TagName("frame")).ToList();
        foreach (var frame in frames)
        {
            try
            {
                var subresults = driver.SwitchTo().Frame(frame).FindDataAttributeValueViaAttributeRegex(selectAttribute, attribute,
                    selectorValue, by, true);
                returnVal.AddRange(subresults);
            }
            catch (Exception)
            {
                // ignored
            }
            if (nested)
            {
                driver.SwitchTo().ParentFrame();
            }
            else
            {
                driver.SwitchTo().DefaultContent();
            }
        }
        // A top-level call ends by switching to the top document, so the driver is back there even
        // when the page has no frames.
        if (!nested)
        {
            driver.SwitchTo().DefaultContent();
        }
        return returnVal;
    }

    /// <summary>
    /// Matches selectRegex against the value of selectAttribute; elements without that attribute
    /// are skipped because Regex.Match throws on null input. Like the equality variant, it descends
    /// into frame elements only.
    /// </summary>
    private static List<string> FindAttributeValueViaAttributeRegex(this IWebDriver driver, Regex selectRegex,
        string selectAttribute, string attribute, By @by, bool nested)
    {
        var returnVal = new List<string>();
        foreach (var element in driver.FindElements(by))
        {
            var attrValue = element.GetAttribute(selectAttribute);
            if (attrValue != null && selectRegex.Match(attrValue).Success)
            {
                returnVal.Add(element.GetAttribute(attribute));
            }
        }
        //Also search in child frames
        var frames = driver.FindElements(By.TagName("frame")).ToList();
        foreach (var frame in frames)
        {
            try
            {
                var subresults = driver.SwitchTo().Frame(frame).FindAttributeValueViaAttributeRegex(selectRegex, selectAttribute,
                    attribute, by, true);
                returnVal.AddRange(subresults);
            }
            catch (Exception)
            {
                // ignored
            }
            if (nested)
            {
                driver.SwitchTo().ParentFrame();
            }
            else
            {
                driver.SwitchTo().DefaultContent();
            }
        }
        if (!nested)
        {
            driver.SwitchTo().DefaultContent();
        }
        return returnVal;
    }

    /// <summary>
    /// Same frame handling as the attribute variants, but the regex is tested against each
    /// element's tag name.
    /// </summary>
    private static List<string> FindTagAttributeValueViaAttributeRegex(this IWebDriver driver, Regex selectRegex, string attribute,
        By by, bool nested)
    {
        var returnVal = new List<string>();
        foreach (var element in driver.FindElements(by))
        {
            if (selectRegex.Match(element.TagName).Success)
            {
                returnVal.Add(element.GetAttribute(attribute));
            }
        }
        //Also search in child frames
        var frames = driver.FindElements(By.TagName("frame")).ToList();
        foreach (var frame in frames)
        {
            try
            {
                var subresults = driver.SwitchTo().Frame(frame).FindTagAttributeValueViaAttributeRegex(selectRegex, attribute, by, true);
                returnVal.AddRange(subresults);
            }
            catch (Exception)
            {
                // ignored
            }
            if (nested)
            {
                driver.SwitchTo().ParentFrame();
            }
            else
            {
                driver.SwitchTo().DefaultContent();
            }
        }
        if (!nested)
        {
            driver.SwitchTo().DefaultContent();
        }
        return returnVal;
    }
}
