using System;
using System.Linq;
using OpenQA.Selenium;

/// <summary>
/// Reads and sets the title of the page, so that a window can be found by its title.
/// </summary>
internal static class PageTitleHelper
{
    static readonly Random Random = new Random();

    /// <summary>A random title of the given number of letters.</summary>
    public static string RandomTitle(int length)
    {
        lock (Random)
            return new string(Enumerable.Range(0, length).Select(i => (char)('a' + Random.Next(26))).ToArray());
    }

    public static void SetTitle(IWebDriver driver, string title)
    {
        ((IJavaScriptExecutor)driver).ExecuteScript("document.title = arguments[0];", title);
    }
}
