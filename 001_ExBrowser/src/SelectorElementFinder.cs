/*
 * Extension methods that turn a selector string into one Selenium element, searching inside frame
 * and iframe elements when the current document has no match. FindElement picks a strategy from
 * the selector's start and end. It handles an expression that a regular expression splits into
 * attribute, mode and value, several prefixed XPath or CSS forms, and unprefixed forms passed on
 * whole. Each frame-aware helper works the same way. It tries the current context, and on any
 * exception lists the two kinds of frame element, switches into each one and recurses. It steps
 * back to the parent frame when nothing was found. A successful search leaves the driver switched
 * into the frame that holds the element.
 */
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

internal static class SelectorElementFinder
{
    /// <summary>
    /// Tests run in order and the first match wins: the expression form is tried before the
    /// prefixed forms, and a selector matching none of them throws. A null selector throws at the
    /// first StartsWith call.
    /// </summary>
    public static IWebElement FindElement(this IWebDriver driver, string selector)
    {
        if ((selector.StartsWith(ResourceStringLoader.ResolveString(2017462480)) && selector.EndsWith(ResourceStringLoader.ResolveString(2017462488))))
        {
            return SelectorElementFinder.FindByExpression(driver, selector);
        }

        if (selector.StartsWith(ResourceStringLoader.ResolveString(2017485967)))
        {
            // The first two characters are removed. The rest is used as XPath and searched from
            // the top document down through all frames.
            selector = selector.Remove(0, 2);
            return SelectorElementFinder.FindByXPathFromRoot(driver, selector);
        }

        if (selector.StartsWith(ResourceStringLoader.ResolveString(2017462464)))
        {
            // The first two characters are removed. The XPath is then tried only in the current
            // frame, and a miss gives null instead of an exception.
            selector = selector.Remove(0, 2);
            return SelectorElementFinder.FindByXPathWithoutFrames(driver, selector);
        }

        if (selector.StartsWith(ResourceStringLoader.ResolveString(2017462473)))
        {
            // The first two characters are removed and the rest is searched as CSS, starting from
            // whatever frame is current rather than the top document.
            selector = selector.Remove(0, 2);
            return SelectorElementFinder.FindByCss(driver, selector);
        }

        if (selector.StartsWith(ResourceStringLoader.ResolveString(2017464114)))
        {
            // Here the matched prefix stays part of the selector, so the whole string goes to the
            // CSS search unchanged.
            return SelectorElementFinder.FindByCss(driver, selector);
        }

        if (selector.StartsWith(ResourceStringLoader.ResolveString(2017464075)))
        {
            // The whole string is likewise kept and used as XPath, with the search reset to the
            // top document first.
            return SelectorElementFinder.FindByXPathFromRoot(driver, selector);
        }

        throw new Exception(ResourceStringLoader.ResolveString(2017464180));
    }

    private static IWebElement FindByExpression(this IWebDriver driver, string selector)
    {
        // The regular expression is built again on every call and matches case-insensitively.
        // Group 1 gives the attribute, group 2 the mode and group 3 the value.
        Regex expression = new Regex(ResourceStringLoader.ResolveString(2017464172), RegexOptions.IgnoreCase);
        Match match = expression.Match(selector);
        // A count of 4 is group 0 plus the three captures read below; a selector the pattern does
        // not match throws here.
        if (!match.Success || match.Groups.Count != 4)
        {
            throw new Exception(ResourceStringLoader.ResolveString(2017464231));
        }

        // Mode comparisons are exact and case-sensitive even though the regex ignores case. Any
        // mode other than the two tested falls through to an equality search on the attribute.
        string mode = match.Groups[2].ToString();
        if (mode == ResourceStringLoader.ResolveString(2017464198))
        {
            return SelectorElementFinder.FindByWildcard(driver, match.Groups[1].ToString(), match.Groups[3].ToString());
        }

        if (mode == ResourceStringLoader.ResolveString(2017464304))
        {
            return SelectorElementFinder.FindByPattern(driver, match.Groups[1].ToString(), match.Groups[3].ToString());
        }

        return SelectorElementFinder.FindByAttribute(driver, match.Groups[1].ToString(), match.Groups[3].ToString());
    }

    private static IWebElement FindByAttribute(this IWebDriver driver, string attribute, string value)
    {
        // Four attribute names are each mapped to another attribute name before an exact-value
        // search. A fifth name makes the value a tag name.
        if (attribute == ResourceStringLoader.ResolveString(2017485663))
        {
            return SelectorElementFinder.FindByAttributeValue(driver, ResourceStringLoader.ResolveString(2017487673), value);
        }

        if (attribute == ResourceStringLoader.ResolveString(2017461425))
        {
            return SelectorElementFinder.FindByAttributeValue(driver, ResourceStringLoader.ResolveString(2017464280), value);
        }

        if (attribute == ResourceStringLoader.ResolveString(2017485647))
        {
            return SelectorElementFinder.FindByAttributeValue(driver, ResourceStringLoader.ResolveString(2017487657), value);
        }

        if (attribute == ResourceStringLoader.ResolveString(2017464314))
        {
            return SelectorElementFinder.FindByAttributeValue(driver, ResourceStringLoader.ResolveString(2017464264), value);
        }

        if (attribute == ResourceStringLoader.ResolveString(2017464298))
        {
            return SelectorElementFinder.FindInFrames(driver, By.TagName(value));
        }

        // Any other attribute name is placed, with the value, between fixed XPath fragments. The
        // value is inserted exactly as written.
        return SelectorElementFinder.FindInFrames(driver, By.XPath(ResourceStringLoader.ResolveString(2017463864) + attribute + ResourceStringLoader.ResolveString(2017463844) + value + ResourceStringLoader.ResolveString(2017463853)));
    }

    private static IWebElement FindByWildcard(this IWebDriver driver, string attribute, string pattern)
    {
        // The pattern goes through one string replacement and gets a resolved prefix before
        // compiling, so the caller's text is not used as a regex unchanged.
        pattern = ResourceStringLoader.ResolveString(2017463830) + pattern.Replace(ResourceStringLoader.ResolveString(2017477436), ResourceStringLoader.ResolveString(2017463838));
        Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
        // The attribute dispatch follows FindByAttribute, but each branch tests the regex against
        // candidates instead of comparing for equality.
        if (attribute == ResourceStringLoader.ResolveString(2017485663))
        {
            return SelectorElementFinder.FindByAttributeMatch(driver, regex, ResourceStringLoader.ResolveString(2017487673), By.XPath(ResourceStringLoader.ResolveString(2017483234)));
        }

        if (attribute == ResourceStringLoader.ResolveString(2017461425))
        {
            return SelectorElementFinder.FindByAttributeMatch(driver, regex, ResourceStringLoader.ResolveString(2017464280), By.XPath(ResourceStringLoader.ResolveString(2017483234)));
        }

        if (attribute == ResourceStringLoader.ResolveString(2017485647))
        {
            return SelectorElementFinder.FindByAttributeMatch(driver, regex, ResourceStringLoader.ResolveString(2017487657), By.XPath(ResourceStringLoader.ResolveString(2017483234)));
        }

        if (attribute == ResourceStringLoader.ResolveString(2017464314))
        {
            return SelectorElementFinder.FindByAttributeMatch(driver, regex, ResourceStringLoader.ResolveString(2017464264), By.XPath(ResourceStringLoader.ResolveString(2017483234)));
        }

        if (attribute == ResourceStringLoader.ResolveString(2017464298))
        {
            // The tag branch lists all elements, using the fixed XPath prefix followed by "*", and
            // tests the regex against each tag name.
            return SelectorElementFinder.FindByTagMatch(driver, regex, By.XPath(ResourceStringLoader.ResolveString(2017464075) + "*"));
        }

        // For any other attribute, the candidate XPath is built around the attribute name, and the
        // same name is read from each candidate.
        return SelectorElementFinder.FindByAttributeMatch(driver, regex, attribute, By.XPath(ResourceStringLoader.ResolveString(2017463912) + attribute + ResourceStringLoader.ResolveString(2017463815)));
    }

    private static IWebElement FindByPattern(this IWebDriver driver, string attribute, string pattern)
    {
        // Unlike FindByWildcard, only the prefix is added, so the rest of the pattern keeps its
        // regex meaning.
        pattern = ResourceStringLoader.ResolveString(2017463830) + pattern;
        Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
        if (attribute == ResourceStringLoader.ResolveString(2017485663))
        {
            return SelectorElementFinder.FindByAttributeMatch(driver, regex, ResourceStringLoader.ResolveString(2017487673), By.XPath(ResourceStringLoader.ResolveString(2017483234)));
        }

        if (attribute == ResourceStringLoader.ResolveString(2017461425))
        {
            return SelectorElementFinder.FindByAttributeMatch(driver, regex, ResourceStringLoader.ResolveString(2017464280), By.XPath(ResourceStringLoader.ResolveString(2017483234)));
        }

        if (attribute == ResourceStringLoader.ResolveString(2017485647))
        {
            return SelectorElementFinder.FindByAttributeMatch(driver, regex, ResourceStringLoader.ResolveString(2017487657), By.XPath(ResourceStringLoader.ResolveString(2017483234)));
        }

        if (attribute == ResourceStringLoader.ResolveString(2017464314))
        {
            return SelectorElementFinder.FindByAttributeMatch(driver, regex, ResourceStringLoader.ResolveString(2017464264), By.XPath(ResourceStringLoader.ResolveString(2017483234)));
        }

        if (attribute == ResourceStringLoader.ResolveString(2017464298))
        {
            return SelectorElementFinder.FindByTagMatch(driver, regex, By.XPath(ResourceStringLoader.ResolveString(2017464075) + "*"));
        }

        return SelectorElementFinder.FindByAttributeMatch(driver, regex, attribute, By.XPath(ResourceStringLoader.ResolveString(2017463912) + attribute + ResourceStringLoader.ResolveString(2017463815)));
    }

    private static IWebElement FindByXPathFromRoot(this IWebDriver driver, string xpath)
    {
        // Resets to the top document so that earlier frame switches do not narrow the search.
        driver.SwitchTo().DefaultContent();
        return SelectorElementFinder.FindInFrames(driver, By.XPath(xpath));
    }

    private static IWebElement FindByXPathWithoutFrames(this IWebDriver driver, string xpath)
    {
        return SelectorElementFinder.TryFindElement(driver, By.XPath(xpath));
    }

    private static IWebElement FindByCss(this IWebDriver driver, string css)
    {
        return SelectorElementFinder.FindInFrames(driver, By.CssSelector(css));
    }

    private static IWebElement FindInFrames(this IWebDriver driver, By by)
    {
        IWebElement element = null;
        try
        {
            // Any exception, not only a missing element, sends the search into frames.
            element = driver.FindElement(by);
        }
        catch (Exception)
        {
            // Both lists are read before any switch, because each switch changes the document that
            // FindElements looks at. Frame elements are searched before iframe elements.
            List<IWebElement> frames = driver.FindElements(By.TagName(ResourceStringLoader.ResolveString(2017463823))).ToList<IWebElement>();
            List<IWebElement> iframes = driver.FindElements(By.TagName(ResourceStringLoader.ResolveString(2017463932))).ToList<IWebElement>();
            foreach (IWebElement frame in frames)
            {
                element = SelectorElementFinder.FindInFrames(driver.SwitchTo().Frame(frame), by);
                if (element != null)
                {
                    return element;
                }
            }

            foreach (IWebElement frame in iframes)
            {
                element = SelectorElementFinder.FindInFrames(driver.SwitchTo().Frame(frame), by);
                if (element != null)
                {
                    return element;
                }
            }
        }

        if (element == null)
        {
            // Only a miss switches back. A hit leaves the driver inside the matching frame.
            driver.SwitchTo().ParentFrame();
        }

        return element;
    }

    private static IWebElement TryFindElement(this IWebDriver driver, By by)
    {
        IWebElement element = null;
        try
        {
            // Any exception yields null, so callers cannot tell a missing element from another
            // failure.
            element = driver.FindElement(by);
        }
        catch (Exception)
        {
        }

        return element;
    }

    private static IWebElement FindByAttributeValue(this IWebDriver driver, string attribute, string value)
    {
        IWebElement element = null;
        try
        {
            // Candidates come from one fixed XPath. Each is compared on the given attribute with
            // exact, case-sensitive equality, and the first equal one wins.
            ReadOnlyCollection<IWebElement> candidates = driver.FindElements(By.XPath(ResourceStringLoader.ResolveString(2017483234)));
            // Writes the candidate count to standard output on each call, including every
            // recursive call made inside a frame.
            Console.WriteLine(candidates.Count);
            foreach (IWebElement candidate in candidates)
            {
                if ((candidate.GetAttribute(attribute) == value))
                {
                    element = candidate;
                    break;
                }
            }

            if ((element == null))
            {
                // Throwing moves a miss into the catch block, so "no match" and lookup errors lead
                // to the same frame search.
                throw new Exception(string.Empty);
            }
        }
        catch (Exception)
        {
            List<IWebElement> frames = driver.FindElements(By.TagName(ResourceStringLoader.ResolveString(2017463823))).ToList<IWebElement>();
            List<IWebElement> iframes = driver.FindElements(By.TagName(ResourceStringLoader.ResolveString(2017463932))).ToList<IWebElement>();
            foreach (IWebElement frame in frames)
            {
                element = SelectorElementFinder.FindByAttributeValue(driver.SwitchTo().Frame(frame), attribute, value);
                if (element != null)
                {
                    return element;
                }
            }

            foreach (IWebElement frame in iframes)
            {
                element = SelectorElementFinder.FindByAttributeValue(driver.SwitchTo().Frame(frame), attribute, value);
                if (element != null)
                {
                    return element;
                }
            }
        }

        // As in FindInFrames, a failed search returns the driver to the parent frame, so the
        // caller's next frame element is used in the document that holds it.
        if ((element == null))
        {
            driver.SwitchTo().ParentFrame();
        }

        return element;
    }

    private static IWebElement FindByAttributeMatch(this IWebDriver driver, Regex regex, string attribute, By by)
    {
        IWebElement element = null;
        try
        {
            // Unlike FindByAttributeValue, the loop does not stop at a match, so the last matching
            // candidate in the list is the one returned.
            ReadOnlyCollection<IWebElement> candidates = driver.FindElements(by);
            Console.WriteLine(candidates.Count);
            foreach (IWebElement candidate in candidates)
            {
                // GetAttribute returns null for an absent attribute, and such a candidate is skipped.
                string value = candidate.GetAttribute(attribute);
                if (value != null && regex.Match(value).Success)
                {
                    element = candidate;
                }
            }

            if ((element == null))
            {
                throw new Exception(string.Empty);
            }
        }
        catch (Exception)
        {
            List<IWebElement> frames = driver.FindElements(By.TagName(ResourceStringLoader.ResolveString(2017463823))).ToList<IWebElement>();
            List<IWebElement> iframes = driver.FindElements(By.TagName(ResourceStringLoader.ResolveString(2017463932))).ToList<IWebElement>();
            foreach (IWebElement frame in frames)
            {
                element = SelectorElementFinder.FindByAttributeMatch(driver.SwitchTo().Frame(frame), regex, attribute, by);
                if (element != null)
                {
                    return element;
                }
            }

            foreach (IWebElement frame in iframes)
            {
                element = SelectorElementFinder.FindByAttributeMatch(driver.SwitchTo().Frame(frame), regex, attribute, by);
                if (element != null)
                {
                    return element;
                }
            }
        }

        if ((element == null))
        {
            driver.SwitchTo().ParentFrame();
        }

        return element;
    }

    private static IWebElement FindByTagMatch(this IWebDriver driver, Regex regex, By by)
    {
        IWebElement element = null;
        try
        {
            ReadOnlyCollection<IWebElement> candidates = driver.FindElements(by);
            Console.WriteLine(candidates.Count);
            foreach (IWebElement candidate in candidates)
            {
                // As in FindByAttributeMatch, the last candidate whose tag name matches is kept.
                if (regex.Match(candidate.TagName).Success)
                {
                    element = candidate;
                }
            }

            if ((element == null))
            {
                throw new Exception(string.Empty);
            }
        }
        catch (Exception)
        {
            List<IWebElement> frames = driver.FindElements(By.TagName(ResourceStringLoader.ResolveString(2017463823))).ToList<IWebElement>();
            List<IWebElement> iframes = driver.FindElements(By.TagName(ResourceStringLoader.ResolveString(2017463932))).ToList<IWebElement>();
            foreach (IWebElement frame in frames)
            {
                element = SelectorElementFinder.FindByTagMatch(driver.SwitchTo().Frame(frame), regex, by);
                if (element != null)
                {
                    return element;
                }
            }

            foreach (IWebElement frame in iframes)
            {
                element = SelectorElementFinder.FindByTagMatch(driver.SwitchTo().Frame(frame), regex, by);
                if (element != null)
                {
                    return element;
                }
            }
        }

        // Only a miss steps back to the parent frame.
        if ((element == null))
        {
            driver.SwitchTo().ParentFrame();
        }

        return element;
    }
}
