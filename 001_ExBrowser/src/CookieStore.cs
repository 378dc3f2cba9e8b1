using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;

/// <summary>
/// The cookies that go with a script thread's browser: the container that the HTTP functions send
/// and fill, a cookie read back from the text that a saved cookie file holds, and the moves that
/// bring the thread's browser to the focused frame or element.
/// </summary>
internal static class CookieStore
{
    static readonly Dictionary<int, CookieContainer> Containers = new Dictionary<int, CookieContainer>();

    /// <summary>Makes sure the thread has a cookie container.</summary>
    public static void EnsureContainer(int threadId)
    {
        lock (Containers)
            if (!Containers.ContainsKey(threadId))
                Containers[threadId] = new CookieContainer();
    }

    public static CookieContainer GetContainer(int threadId)
    {
        lock (Containers)
            return Containers[threadId];
    }

    public static void Clear()
    {
        lock (Containers)
            Containers.Clear();
    }

    /// <summary>
    /// Reads a cookie from the text that Cookie.ToString gives:
    /// "name=value; expires=ddd MM/dd/yyyy HH:mm:ss UTC; path=/; domain=host", the parts after the
    /// value each optional.
    /// </summary>
    public static OpenQA.Selenium.Cookie FromText(string text)
    {
        string[] parts = text.Split(new[] { "; " }, StringSplitOptions.None);
        int equals = parts[0].IndexOf('=');
        string path = null, domain = null;
        DateTime? expiry = null;
        foreach (string part in parts)
        {
            if (part.StartsWith("expires="))
                expiry = DateTime.SpecifyKind(DateTime.ParseExact(part.Substring(8), "ddd MM/dd/yyyy HH:mm:ss 'UTC'", CultureInfo.InvariantCulture), DateTimeKind.Utc);
            else if (part.StartsWith("path="))
                path = part.Substring(5);
            else if (part.StartsWith("domain="))
                domain = part.Substring(7);
        }
        return new OpenQA.Selenium.Cookie(parts[0].Substring(0, equals), parts[0].Substring(equals + 1), domain, path, expiry);
    }

    /// <summary>Leaves any frame the thread's browser went into: back to the page itself.</summary>
    public static void ClearFocusAction(int threadId)
    {
        if (ThreadRegistry.HasBrowser(threadId))
            DriverRegistry.GetDriver(threadId).SwitchTo().DefaultContent();
    }

    /// <summary>Goes into the frame that has the focus in the calling thread's browser.</summary>
    public static void NavigateIntoFocused()
    {
        int threadId = Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(threadId))
            return;
        ITargetLocator target = DriverRegistry.GetDriver(threadId).SwitchTo();
        target.Frame(target.ActiveElement());
    }

    /// <summary>Goes into the focused frame, then moves the mouse over the element at the path there.</summary>
    public static void HoverIntoFocused(string xpath, int threadId)
    {
        if (!ThreadRegistry.HasBrowser(threadId))
            return;
        NavigateIntoFocused();
        HoverOverFocused(xpath, threadId);
    }

    /// <summary>Moves the mouse over the element at the path in the current frame.</summary>
    public static void HoverOverFocused(string xpath, int threadId)
    {
        if (!ThreadRegistry.HasBrowser(threadId))
            return;
        IWebDriver driver = DriverRegistry.GetDriver(threadId);
        new Actions(driver).MoveToElement(driver.FindElement(By.XPath(xpath))).Perform();
    }
}
