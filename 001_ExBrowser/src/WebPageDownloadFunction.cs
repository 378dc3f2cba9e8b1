/*
 * Downloads a page's HTML with a WebClient instead of through the browser and returns it as a
 * string. When the calling thread has a driver, the browser's cookies are sent along, and its user
 * agent is used if none was given; otherwise the request goes out without cookies. Invalid URLs
 * and any download failure give an empty result. The result stays in _returnValue until the next
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using OpenQA.Selenium;
using UBotPlugin;

// ReSharper disable once CheckNamespace
internal sealed class WebPageDownloadFunction : IUBotFunction
{
    private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();
    /// <summary>
    /// Result of the most recent Execute, read by the host through ReturnValue.
    /// </summary>
    private string _returnValue;

    public WebPageDownloadFunction()
    {
        _parameterDefinitions.Add(new UBotParameterDefinition("URL", UBotType.String));
        _parameterDefinitions.Add(new UBotParameterDefinition("Headers", UBotType.String));
    }

    public string Category => "Web";

    public string FunctionName => "GetPageSourceWith";

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions => _parameterDefinitions;

    public object ReturnValue => _returnValue;

    public UBotType ReturnValueType => UBotType.String;

    public UBotVersion UBotVersion => UBotVersion.Standard;

    public void Execute(IUBotStudio iuBotStudio, Dictionary<string, string> actualParameters)
    {
        var currentWindowId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        var url = actualParameters["URL"];
        var headers = actualParameters["Headers"];

        // Empty and non-http URLs are reported, logged and answered with an empty string before
        // any request is made.
        if (url == string.Empty)
        {
            ErrorReporter.Report("the url is empty");
            ErrorLogger.Log(currentWindowId, "the url is empty");
            _returnValue = string.Empty;
            return;
        }

        if (!url.StartsWith("http"))
        {
            ErrorReporter.Report("the url must start with 'http'");
            ErrorLogger.Log(currentWindowId, "the url must start with 'http'");
            _returnValue = string.Empty;
            return;
        }

        // Any failure on the driver path, such as failing to get the driver or read its user
        // agent, repeats the request once without a driver and therefore without cookies.
        try
        {
            var webDriver = DriverRegistry.GetDriver(currentWindowId);
            SendRequestWithCookies(webDriver, url, headers);
        }
        catch (Exception)
        {
            SendRequestWithCookies(null, url, headers);
        }
    }

    private void SendRequestWithCookies(IWebDriver webDriver, string url, string headers)
    {
        var client = new WebClient();
        if (webDriver != null)
        {
            // The Cookie header holds every browser cookie as name=value pairs joined by
            // semicolons, for example a=1;b=2. It is empty if reading the cookies fails.
            client.Headers[HttpRequestHeader.Cookie] = PopulateCookies(webDriver);
            if (headers == string.Empty)
            {
                headers = (string) ((IJavaScriptExecutor)webDriver).ExecuteScript("return navigator.userAgent");
            }
        }

        // Still empty when no driver was available, so a stored default user agent is used.
        if (headers == string.Empty)
        {
            headers = ResourceStringLoader.ResolveString(2017482653);
        }

        try
        {
            client.Encoding = Encoding.UTF8;
            // The Headers parameter is sent as the user-agent value.
            client.Headers.Add("user-agent", headers);
            // This assignment changes the protocol setting for the whole process, not just for
            // this client.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            _returnValue = client.DownloadString(url);
        }
        catch (Exception)
        {
            // Any download error, including an HTTP error status raised by DownloadString, ends
            // with an empty result.
            _returnValue = string.Empty;
        }
    }

    private static string PopulateCookies(IWebDriver driver)
    {
        try
        {
            var cookies = driver.Manage().Cookies.AllCookies;
            var cookieString = string.Join(";", cookies.Select(c => c.Name + "=" + c.Value));
            return cookieString;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }
}
