/*
 * Sends one HTTP request built from the script's parameters and returns the response body as a
 * string through ReturnValue. The request uses the CookieContainer that CookieStore keeps for the
 * calling thread, with the cookies of that thread's browser added to it, so it carries the
 * browser's session. The semicolon-separated Headers text is parsed into specific headers. The
 * method, the redirect flag and the body are then set before GetResponse sends the request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using OpenQA.Selenium;
using Cookie = System.Net.Cookie;
using UBotPlugin;

internal sealed class HttpRequestFunction : UBotPlugin.IUBotFunction
{
	public HttpRequestFunction()
	{
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Url", UBotPlugin.UBotType.String));
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("User Agent", UBotPlugin.UBotType.String));

		UBotPlugin.UBotParameterDefinition requestMethod = new UBotPlugin.UBotParameterDefinition("Request Method", UBotPlugin.UBotType.String);
		requestMethod.Options = new[]
		{
			"Get",
			"Post",
			"Put",
			"Delete"
		};
		// Follow Redirects below has no default, and Execute treats an empty value as True.
		requestMethod.DefaultValue = "Get";
		UBotPlugin.UBotParameterDefinition postMethod = requestMethod;
		parameterDefinitions.Add(postMethod);

		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Content Type", UBotPlugin.UBotType.String));
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Headers", UBotPlugin.UBotType.String));
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Payload", UBotPlugin.UBotType.String));

		UBotPlugin.UBotParameterDefinition followRedirects = new UBotPlugin.UBotParameterDefinition("Follow Redirects", UBotPlugin.UBotType.String);
		followRedirects.Options = new[]
		{
			"True",
			"False"
		};
		UBotPlugin.UBotParameterDefinition allowAutoRedirect = followRedirects;
		parameterDefinitions.Add(allowAutoRedirect);

	}


	public string Category => "Hidden Commands > Http Layer";

	public string FunctionName => "Get Http Content";

	public void Execute(UBotPlugin.IUBotStudio iUBotStudio, Dictionary<string, string> dictionary)
	{
		string url = dictionary["Url"];
		string userAgent = dictionary["User Agent"];
		string requestMethod = dictionary["Request Method"].ToLower();
		string contentType = dictionary["Content Type"];
		string headers = dictionary["Headers"];
		string payload = dictionary["Payload"];
		string followRedirects = dictionary["Follow Redirects"];

		HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
		int managedThreadId = Thread.CurrentThread.ManagedThreadId;
		// HttpWebRequest also adds any cookies set by the response to the container assigned here.
		CookieStore.EnsureContainer(managedThreadId);
		httpWebRequest.CookieContainer = CookieStore.GetContainer(managedThreadId);

		// A failure while reading the browser's cookies is swallowed, and the request goes out
		// with the cookies added up to that point.
		try
		{
			int managedThreadId2 = Thread.CurrentThread.ManagedThreadId;
			if (!ThreadRegistry.HasBrowser(managedThreadId2))
			{
				return;
			}
			// If HasBrowser is false, Execute returns before sending anything and ReturnValue keeps its
			// previous value.
			foreach (OpenQA.Selenium.Cookie cookie in DriverRegistry.GetDriver(managedThreadId2).Manage().Cookies.AllCookies)
			{
				try
				{
					// Only the name, value, path and domain are copied from each Selenium cookie.
					// A cookie that the container rejects is skipped, and the other cookies are
					// still added.
					httpWebRequest.CookieContainer.Add(new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain));
				}
				catch (Exception)
				{
				}
			}
		}
		catch (Exception)
		{
		}

		// An empty User Agent gets the fixed fallback string, and any other value is sent
		// unchanged.
		httpWebRequest.UserAgent = (userAgent == string.Empty) ? "Mozilla/4.0 (compatible; MSIE 5.01; Windows NT 5.0)" : userAgent;
		// Entries are split on ";" and are not trimmed, and each is matched by a case-sensitive
		// prefix, so a value cannot hold a semicolon. For example,
		// "accept-language:en-US;keep-alive:" sets Accept-Language to en-US and Keep-Alive to
		// true, but with a space after the semicolon the second entry matches nothing.
		string[] strings = headers.Split(new[] { ";" }, StringSplitOptions.None);

		foreach (string item in strings)
		{
			if (item.StartsWith("accept-language:"))
			{
				string accept_Language = item.Replace("accept-language:", string.Empty);
				httpWebRequest.Headers[HttpRequestHeader.AcceptLanguage] = accept_Language;
			}
			if (item.StartsWith("accept-charset:"))
			{
				string accept_Charset = item.Replace("accept-charset:", string.Empty);
				httpWebRequest.Headers[HttpRequestHeader.AcceptCharset] = accept_Charset;
			}
			if (item.StartsWith("accept-encoding:"))
			{
				string accept_Encoding = item.Replace("accept-encoding:", string.Empty);
				httpWebRequest.Headers[HttpRequestHeader.AcceptEncoding] = accept_Encoding;
			}
			if (item.StartsWith("content-type:"))
			{
				string content_Type = item.Replace("content-type:", string.Empty);
				// Content-Type can only be set through its property, below; the entry takes the
				// place of the Content Type parameter.
				contentType = content_Type;
			}
			if (item.StartsWith("keep-alive:"))
			{
				httpWebRequest.Headers[HttpRequestHeader.KeepAlive] = "true";
			}
			// The text after the prefix is Base64-encoded as ISO-8859-1 and sent with the Basic
			// scheme. For example, "Authentication:ab" sends "Basic YWI=".
			if (item.StartsWith("Authentication:"))
			{
				string text = item.Replace("Authentication:", string.Empty);
				string basic_Authentication = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(text));
				httpWebRequest.Headers[HttpRequestHeader.Authorization] = "Basic " + basic_Authentication;
			}
			if (!item.StartsWith("header+:"))
			{
				continue;
			}
			// The text left after "header+:" goes to WebHeaderCollection.Add as a "Name: value"
			// line, which throws on a malformed line or on a header that must be set through a
			// property.
			string header = item.Replace("header+:", string.Empty);

			httpWebRequest.Headers.Add(header);
		}

		if (followRedirects == string.Empty)
			followRedirects = "True";
		// Convert.ToBoolean accepts only "true" or "false" in any letter case, so any other text
		// throws FormatException before the request is sent.
		httpWebRequest.AllowAutoRedirect = Convert.ToBoolean(followRedirects);

		switch (requestMethod)
		{
			case "get":
				httpWebRequest.Method = "GET";
				break;

			case "post":
				httpWebRequest.Method = "POST";
				break;

			case "put":
				httpWebRequest.Method = "PUT";
				break;

			case "delete":
				httpWebRequest.Method = "DELETE";
				break;

			default:
				httpWebRequest.Method = "GET";
				break;
		}

		byte[] bytes = Encoding.UTF8.GetBytes(payload);

		httpWebRequest.ContentType = contentType;
		// Only non-GET requests write a body. ContentLength is the UTF-8 byte count, not the
		// character count: "é" is one character but two bytes.
		if (httpWebRequest.Method != "GET")
		{
			httpWebRequest.ContentLength = bytes.Length;
			Stream requestStream = httpWebRequest.GetRequestStream();
			requestStream.Write(bytes, 0, bytes.Length);
			requestStream.Close();
		}

		// GetResponse sends the request and is not wrapped in a try here. A WebException for an
		// error status or a network failure therefore leaves Execute, and ReturnValue keeps its
		// previous value.
		HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();

		Stream responseStream = httpWebResponse.GetResponseStream();
		if (responseStream == null)
		{
			ReturnValue = string.Empty;
		}
		else
		{
			// A StreamReader built without an encoding reads UTF-8 unless the body starts with a
			// byte order mark.
			StreamReader streamReader = new StreamReader(responseStream);
			string text2 = streamReader.ReadToEnd();
			streamReader.Close();
			responseStream.Close();
			httpWebResponse.Close();
			ReturnValue = text2;
		}
	}

	public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

	public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.All;

	public object ReturnValue { get; private set; }

	public UBotPlugin.UBotType ReturnValueType => UBotPlugin.UBotType.String;

	private readonly List<UBotPlugin.UBotParameterDefinition> parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();
}
