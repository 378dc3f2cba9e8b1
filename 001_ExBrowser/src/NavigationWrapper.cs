/*
 * Implements Selenium's INavigation over a RemoteWebDriver. Back, forward and refresh send the
 * matching driver command with no parameters, and both GoToUrl overloads assign the driver's Url.
 */
using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

internal sealed class NavigationWrapper : INavigation
{
    private RemoteWebDriver _driver;

    public NavigationWrapper(RemoteWebDriver driver)
    {
        this._driver = driver;
    }

    public void Back()
    {
        this._driver.Execute(DriverCommand.GoBack, null);
    }

    public void Forward()
    {
        this._driver.Execute(DriverCommand.GoForward, null);
    }

    public void GoToUrl(string url)
    {
        this._driver.Url = url;
    }

    public void GoToUrl(Uri url)
    {
        // Only the Uri overload checks for null; the string overload passes its argument straight
        // to Url.
        if (url == null)
        {
            throw new ArgumentNullException(ResourceStringLoader.ResolveString(2017520866), ResourceStringLoader.ResolveString(2017520877));
        }
        this._driver.Url = url.ToString();
    }

    public void Refresh()
    {
        this._driver.Execute(DriverCommand.Refresh, null);
    }
}
