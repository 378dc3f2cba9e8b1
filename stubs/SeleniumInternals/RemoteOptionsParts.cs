// Stand-in for Selenium WebDriver's internal cookie, window and timeout wrappers of a remote driver
// (internal in Selenium.WebDriver 3.141.0), which 001_ExBrowser's RemoteOptions creates. Each hands
// on to the driver's own options. Only the members of the interfaces they implement.
using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

/// <summary>The driver's cookies, handed on to its own options.</summary>
internal sealed class RemoteCookieJar : ICookieJar
{
    private readonly ICookieJar cookies;

    public RemoteCookieJar(RemoteWebDriver driver)
    {
        cookies = ((IWebDriver)driver).Manage().Cookies;
    }

    public System.Collections.ObjectModel.ReadOnlyCollection<Cookie> AllCookies
    {
        get { return cookies.AllCookies; }
    }

    public void AddCookie(Cookie cookie) { cookies.AddCookie(cookie); }

    public Cookie GetCookieNamed(string name) { return cookies.GetCookieNamed(name); }

    public void DeleteCookie(Cookie cookie) { cookies.DeleteCookie(cookie); }

    public void DeleteCookieNamed(string name) { cookies.DeleteCookieNamed(name); }

    public void DeleteAllCookies() { cookies.DeleteAllCookies(); }
}

/// <summary>The driver's window, handed on to its own options.</summary>
internal sealed class RemoteWindow : IWindow
{
    private readonly IWindow window;

    public RemoteWindow(RemoteWebDriver driver)
    {
        window = ((IWebDriver)driver).Manage().Window;
    }

    public System.Drawing.Point Position
    {
        get { return window.Position; }
        set { window.Position = value; }
    }

    public System.Drawing.Size Size
    {
        get { return window.Size; }
        set { window.Size = value; }
    }

    public void Maximize() { window.Maximize(); }

    public void Minimize() { window.Minimize(); }

    public void FullScreen() { window.FullScreen(); }
}

/// <summary>The driver's timeouts, handed on to its own options.</summary>
internal sealed class RemoteTimeouts : ITimeouts
{
    private readonly ITimeouts timeouts;

    public RemoteTimeouts(RemoteWebDriver driver)
    {
        timeouts = ((IWebDriver)driver).Manage().Timeouts();
    }

    public TimeSpan ImplicitWait
    {
        get { return timeouts.ImplicitWait; }
        set { timeouts.ImplicitWait = value; }
    }

    public TimeSpan AsynchronousJavaScript
    {
        get { return timeouts.AsynchronousJavaScript; }
        set { timeouts.AsynchronousJavaScript = value; }
    }

    public TimeSpan PageLoad
    {
        get { return timeouts.PageLoad; }
        set { timeouts.PageLoad = value; }
    }
}
