// Stand-in for the internals of Selenium's WebDriver-backed Selenium emulation (its command base
// class, element finder, exception, alert session, waiter, window selector, confirmation answer and
// script library), which no registry serves (NuGet's Selenium.WebDriverBackedSelenium 3.141.0; its
// namespaces Selenium and Selenium.Internal.SeleniumEmulation).
// Compiled into 001_ExBrowser; only the members its files use.
using System;
using System.Collections.Generic;
using System.Text;
using OpenQA.Selenium;
using Selenium;

/// <summary>One emulated Selenium command: runs with a locator and a value taken from its arguments.</summary>
internal abstract class ScriptActionBase
{
    public object Execute(IWebDriver driver, string[] arguments)
    {
        string locator = arguments != null && arguments.Length > 0 ? arguments[0] : null;
        string value = arguments != null && arguments.Length > 1 ? arguments[1] : null;
        return ExecuteSeleniumCommand(driver, locator, value);
    }

    protected abstract object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value);
}

/// <summary>Finds an element by locator: a strategy added by name ("name=argument"), else SelectorElementFinder.</summary>
internal sealed class ElementFinder
{
    private readonly Dictionary<string, string> strategies = new Dictionary<string, string>();

    public void AddStrategy(string name, string script)
    {
        strategies[name] = script;
    }

    public IWebElement FindElement(IWebDriver driver, string locator)
    {
        int separator = locator.IndexOf('=');
        if (separator > 0 && strategies.TryGetValue(locator.Substring(0, separator), out string script))
        {
            object found = ((IJavaScriptExecutor)driver).ExecuteScript(script, locator.Substring(separator + 1));
            return found as IWebElement ?? throw new SeleniumException("Element " + locator + " not found");
        }
        return driver.FindElement(locator);
    }
}

namespace Selenium
{
    internal sealed class SeleniumException : Exception
    {
        public SeleniumException(string message) : base(message) { }
        public SeleniumException(string message, Exception innerException) : base(message, innerException) { }
    }
}

/// <summary>Waits until a condition holds, polling every half second.</summary>
internal abstract class Waiter
{
    public abstract bool Until();

    public void Wait(string message)
    {
        Wait(message, 30000);
    }

    public void Wait(string message, long timeoutMilliseconds)
    {
        DateTime end = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
        while (!Until())
        {
            if (DateTime.Now > end)
            {
                throw new SeleniumException(message);
            }
            System.Threading.Thread.Sleep(500);
        }
    }
}

/// <summary>Selects the browser window to act on when none is named: the last one opened.</summary>
internal sealed class WindowSelector
{
    public void SelectPopUp(IWebDriver driver)
    {
        System.Collections.ObjectModel.ReadOnlyCollection<string> handles = driver.WindowHandles;
        driver.SwitchTo().Window(handles[handles.Count - 1]);
    }
}

/// <summary>A yes/no answer kept for the next confirmation the page asks for.</summary>
internal sealed class ConfirmationState
{
    private bool answer = true;

    public void SetNextConfirmationState(bool value)
    {
        answer = value;
    }

    public bool Answer()
    {
        return answer;
    }
}

/// <summary>The browser's alert dialog as a session: it must be open, and its text is read once.</summary>
internal sealed class BrowserSession
{
    private readonly IWebDriver driver;

    public BrowserSession(IWebDriver driver)
    {
        this.driver = driver;
    }

    public void EnsureActive()
    {
        if (driver == null || driver.WindowHandles.Count == 0)
        {
            throw new SeleniumException("No browser window is open");
        }
    }

    public string ReadValue()
    {
        IAlert alert = driver.SwitchTo().Alert();
        string text = alert.Text;
        alert.Accept();
        return text;
    }
}

internal interface IScriptMutator
{
    void Mutate(string locator, StringBuilder script);
}

namespace Selenium.Internal.SeleniumEmulation
{
    /// <summary>Selenium's bundled emulation scripts are not to be had: a named script is empty.</summary>
    internal static class JavaScriptLibrary
    {
        public static string GetSeleniumScript(string name)
        {
            return string.Empty;
        }

        public static object ExecuteScript(IWebDriver driver, string script, params object[] args)
        {
            return ((IJavaScriptExecutor)driver).ExecuteScript(script, args);
        }

        public static object CallEmbeddedHtmlUtilities(IWebDriver driver, string functionName, IWebElement element, params object[] args)
        {
            List<object> all = new List<object> { element };
            all.AddRange(args);
            return ExecuteScript(driver, "return " + functionName + ".apply(null, arguments);", all.ToArray());
        }
    }
}
