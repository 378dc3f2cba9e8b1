using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using OpenQA.Selenium;
using Selenium.Internal.SeleniumEmulation;
using UBotPlugin;

internal sealed class PageDownloadFunction : IUBotFunction
{
	private string _returnValue;
	private readonly List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();

	public PageDownloadFunction()
	{
		_parameters.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017482528), UBotType.String));
		_parameters.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017491167), UBotType.String));
	}

	public string Category {
		get {
			return ResourceStringLoader.ResolveString(2017488914);
		}
	}

	public string FunctionName {
		get {
			return ResourceStringLoader.ResolveString(2017492279);
		}
	}

	public IEnumerable<UBotParameterDefinition> ParameterDefinitions {
		get {
			return _parameters;
		}
	}

	public object ReturnValue {
		get {
			return _returnValue;
		}
	}

	public UBotType ReturnValueType {
		get {
			return UBotType.String;
		}
	}

	public UBotVersion UBotVersion {
		get {
			return UBotVersion.Standard;
		}
	}

	public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
	{
		int threadId = Thread.CurrentThread.ManagedThreadId;
		string url = parameters[ResourceStringLoader.ResolveString(2017482528)];
		string userAgent = parameters[ResourceStringLoader.ResolveString(2017491167)];
		// Only an exact empty string is caught here. Whitespace or other text goes on to the
		// prefix check.
		if (url == string.Empty) {
			ErrorReporter.Report(ResourceStringLoader.ResolveString(2017492247));
			ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017492247));
			_returnValue = string.Empty;
			return;
		}
		if (!url.StartsWith(ResourceStringLoader.ResolveString(2017479353))) {
			ErrorReporter.Report(ResourceStringLoader.ResolveString(2017492330));
			ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017492330));
			_returnValue = string.Empty;
			return;
		}
		// If getting the thread's driver or reading from it throws, the page is fetched again
		// without browser cookies or browser user agent.
		try {
			IWebDriver driver = DriverRegistry.GetDriver(threadId);
			Download(driver, url, userAgent);
		} catch (Exception) {
			Download(null, url, userAgent);
		}
	}

	private void Download(IWebDriver driver, string url, string userAgent)
	{
		System.Net.WebClient client = new System.Net.WebClient();
		if (driver != null) {
			// Sends the browser's cookies so the request carries the same session as the automated
			// browser.
			client.Headers[System.Net.HttpRequestHeader.Cookie] = GetCookieHeader(driver);
			if (userAgent == string.Empty) {
				// An empty user-agent parameter means: take the browser's own value. If that is
				// also empty, the fixed default below is used.
				userAgent = (string)((IJavaScriptExecutor)driver).ExecuteScript(ResourceStringLoader.ResolveString(2017482684), new object[0]);
			}
		}
		if (userAgent == string.Empty) {
			userAgent = ResourceStringLoader.ResolveString(2017482653);
		}
		try {
			client.Encoding = Encoding.UTF8;
			client.Headers.Add(ResourceStringLoader.ResolveString(2017482280), userAgent);
			_returnValue = client.DownloadString(url);
		} catch (Exception) {
			_returnValue = string.Empty;
		}
	}

	private static string GetCookieHeader(IWebDriver driver)
	{
		try {
			ReadOnlyCollection<Cookie> cookies = driver.Manage().Cookies.AllCookies;
			return string.Join(ResourceStringLoader.ResolveString(2017482357), cookies.Select(cookie => cookie.Name + ResourceStringLoader.ResolveString(2017482552) + cookie.Value));
		} catch (Exception) {
			return string.Empty;
		}
	}
}
