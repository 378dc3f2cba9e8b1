/*
 * Collects the href of every anchor element on the current page and returns the values as a string
 * array. An anchor without an href, or with an empty one, contributes an empty string, so the
 * array holds one entry per anchor found.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JetBrains.Annotations;
using OpenQA.Selenium;
using System.Linq;

internal sealed class XPathAttributeCollector : ScriptActionBase
{
	public XPathAttributeCollector()
	{
	}

    [NotNull]
    protected override object ExecuteSeleniumCommand([NotNull] IWebDriver driver, [NotNull] string xpath, [NotNull] string attributeName)
    {
        ReadOnlyCollection<OpenQA.Selenium.IWebElement> webElements = driver.FindElements(By.XPath("//a"));
        List<string> urlList = new List<string>();

        foreach (IWebElement ele in webElements)
        {
            string urlToGet = ele.GetAttribute("href");
            if (String.IsNullOrEmpty(urlToGet))
            {
              urlList.Add(string.Empty);
            }
            else
            {
                urlList.Add(urlToGet);
            }
        };

        return urlList.ToArray();
    }
}
