/*
 * Adds a cookie to the browser through WebDriver from a name=value string and an options string.
 * Expiry comes from a max_age option, and the path comes from a path match in the options or from
 * the current page URL.
 */
using System;
using System.Text.RegularExpressions;
using OpenQA.Selenium;
using Selenium;

// ReSharper disable once CheckNamespace
internal sealed class CookieSetter : ScriptActionBase
{
    /// <summary>
    /// Group 1 is a word-character name and group 2 is the value up to the first semicolon. Text
    /// that does not start with name= is rejected below.
    /// </summary>
    readonly Regex _nameValuePairRegex = new Regex(@"^(\w+)=([^;]*)=?");
    readonly Regex _maxAgeRegex = new Regex(@"max_age=(\d+)");
    readonly Regex _pathRegex = new Regex(ResourceStringLoader.ResolveString(2017502034));

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string nameValuePair, string options)
    {
        if (!_nameValuePairRegex.IsMatch(nameValuePair))
        {
            throw new SeleniumException("cannot create cookie: " + nameValuePair);
        }

        Match nameValueMatch = _nameValuePairRegex.Match(nameValuePair);
        string cookieName = nameValueMatch.Groups[1].Value;
        string cookieValue = nameValueMatch.Groups[2].Value;
        DateTime? expiresTime = null;
        if (_maxAgeRegex.IsMatch(options))
        {
            Match maxAge = _maxAgeRegex.Match(options);
            // Expiry is local time now plus max_age seconds, so max_age=60 gives one minute from
            // now. Without the option the expiry stays null. A digit run beyond int range makes
            // int.Parse throw.
            expiresTime = DateTime.Now.AddSeconds(int.Parse(maxAge.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture));
        }
        string path = string.Empty;
        if (_pathRegex.IsMatch(options))
        {
            path = _pathRegex.Match(options).Groups[1].Value;
            try
            {
                // A full URL is reduced to its AbsolutePath. Other text, or text that fails to
                // parse as a URI, is kept as given.
                if (path.StartsWith("http", StringComparison.Ordinal))
                {
                    path = new Uri(path).AbsolutePath;
                }
            }
            catch (UriFormatException)
            {
                // they didn't pass in a valid URI, or they only passed in an absolute path
            }
        }
        else
        {
            // Without a path option, the cookie is scoped to the path of the page currently
            // loaded.
            path = new Uri(driver.Url).AbsolutePath;
        }
        Cookie cookie = new Cookie(cookieName, cookieValue, path, expiresTime);
        driver.Manage().Cookies.AddCookie(cookie);
        return null;
    }
}
