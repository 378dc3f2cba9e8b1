/*
 * Returns text for a target by evaluating it with the Selenium doGetEval script, passing the
 * target as the script argument.
 */
using System;
using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;

// ReSharper disable once CheckNamespace
internal sealed class JavaScriptTextGetter : ScriptActionBase
{
    private readonly ElementFinder _elementFinder;

    public JavaScriptTextGetter(ElementFinder elementFinder)
    {
        _elementFinder = elementFinder;
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string target, string value)
    {
        string evalScript =
            JavaScriptLibrary.GetSeleniumScript("Selenium.prototype.doGetEval.js");
        try
        {
            return
                (string)
                    ((IJavaScriptExecutor) driver).ExecuteScript("return (" + evalScript + ResourceStringLoader.ResolveString(2017502100), target);
        }
        catch (WebDriverException)
        {
            // When the script call fails, the target is treated as an element locator instead, and
            // that element's visible Text is returned.
            return _elementFinder.FindElement(driver, target).Text;
        }
        catch (InvalidOperationException)
        {
            return _elementFinder.FindElement(driver, target).Text;
        }
    }
}
