/*
 * Wraps a select element, found through ElementFinder by locator, and changes its selection by
 * clicking option elements. Options are located by a Selenium JavaScript helper run in the page,
 * with the select and an option locator as arguments; when it finds nothing, the click is skipped.
 * Replacing the selection works on either kind of select, while adding and removing require a
 * multi-select.
 */
using System;

using OpenQA.Selenium;
using Selenium;
using Selenium.Internal.SeleniumEmulation;

internal sealed class SeleniumElementWrapper
{
    private string findOptionScript;
    private IWebDriver driver;
    private IWebElement selectElement;

    public SeleniumElementWrapper(ElementFinder helper, IWebDriver driver, string locator)
    {
        this.driver = driver;
        findOptionScript = "return (" + JavaScriptLibrary.GetSeleniumScript("findOption.js") + ").apply(null, arguments)";
        selectElement = helper.FindElement(driver, locator);
        // The tag check ignores case and runs only here, so later calls can assume a select
        // element.
        if (selectElement.TagName.ToLowerInvariant() != "select")
        {
            throw new SeleniumException("Specified element is not a Select (has tag name: '" + locator);
        }
    }

    public System.Collections.ObjectModel.ReadOnlyCollection<IWebElement> GetOptions()
    {
        return selectElement.FindElements(By.TagName("option"));
    }

    /// <summary>
    /// Returns a new read-only list, filtered by each option's Selected state at the time of the
    /// call.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<IWebElement> GetSelectedOptions()
    {
        System.Collections.Generic.List<IWebElement> list = new System.Collections.Generic.List<IWebElement>();
        System.Collections.ObjectModel.ReadOnlyCollection<IWebElement> readOnlyCollection = selectElement.FindElements(By.TagName("option"));
        System.Collections.Generic.IEnumerator<IWebElement> enumerator = readOnlyCollection.GetEnumerator();
        while (enumerator.MoveNext())
        {
            IWebElement current = enumerator.Current;
            if (current.Selected)
            {
                list.Add(current);
            }
        }
        return list.AsReadOnly();
    }

    private bool IsMultiple()
    {
        string attribute = selectElement.GetAttribute("multiple");
        // Only these two attribute values mark a multi-select; any other value, including null,
        // counts as single.
        return attribute == "true" || attribute == "multiple";
    }

    public void SelectOption(string optionLocator)
    {
        // On a multi-select, every selected option is clicked first to clear it, so the located
        // option ends up the only one selected. If the locator matches nothing, the selection is
        // left empty.
        if (IsMultiple())
        {
            System.Collections.ObjectModel.ReadOnlyCollection<IWebElement> readOnlyCollection = selectElement.FindElements(By.TagName("option"));
            System.Collections.Generic.IEnumerator<IWebElement> enumerator = readOnlyCollection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IWebElement current = enumerator.Current;
                if (current.Selected)
                {
                    current.Click();
                }
            }
        }
        {
            IWebElement webElement = FindOption(optionLocator);
            if (webElement != null)
            {
                webElement.Click();
            }
        }
    }

    public void AddSelection(string optionLocator)
    {
        EnsureMultiple();
        IWebElement webElement = FindOption(optionLocator);
        if (webElement != null)
        {
            webElement.Click();
        }
    }

    public void RemoveSelection(string optionLocator)
    {
        EnsureMultiple();
        IWebElement webElement = FindOption(optionLocator);
        // The Selected check keeps the click from turning on an option that was not selected.
        if (webElement != null && webElement.Selected)
        {
            webElement.Click();
        }
    }

    private IWebElement FindOption(string optionLocator)
    {
        IWebElement result = null;
        try
        {
            // A script result that is not an element becomes null through the as-cast, and an
            // InvalidOperationException from the call also yields null.
            object obj = ((IJavaScriptExecutor)driver).ExecuteScript(findOptionScript, new object[] { selectElement, optionLocator });
            result = (obj as IWebElement);
        }
        catch (InvalidOperationException)
        {
        }
        return result;
    }

    private void EnsureMultiple()
    {
        if (!IsMultiple())
        {
            throw new SeleniumException("You may only deselect options of a multi-select");
        }
    }
}
