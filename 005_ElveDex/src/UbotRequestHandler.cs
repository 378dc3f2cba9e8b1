/*
 * Filters and rewrites the network requests of one UBotWebBrowser. Requests for images, CSS or
 * scripts are cancelled when the browser disallows them. Before each request goes out, replacement
 * headers and a referrer are applied to it. Stored proxy or website credentials answer
 * authentication challenges. Certificate errors and quota requests are refused. Navigation,
 * popups-from-tab and cookies are left to the defaults.
 */
using CefSharp;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace ElveDex
{
    public class UbotRequestHandler : IRequestHandler
    {
        /// <summary>
        /// Built once from the Chromium, CEF and CefSharp versions reported by Cef.
        /// </summary>
        public static readonly string VersionNumberString = string.Format("Chromium: {0}, CEF: {1}, CefSharp: {2}", Cef.ChromiumVersion, Cef.CefVersion, Cef.CefSharpVersion);
        UBotWebBrowser _browser = null;
        public UbotRequestHandler(UBotWebBrowser browser)
        {
            _browser = browser;
        }

        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            return false;
        }

        public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }

        /// <summary>
        /// Disposing the callback without continuing it and returning false cancels the request
        /// that hit the certificate error.
        /// </summary>
        public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                }
            }
            return false;
        }

        public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
        }

        /// <summary>
        /// Checks run in a fixed order: URL validity, then resource-type blocking, then header
        /// rewriting. A blocked request returns before any of its headers are touched.
        /// </summary>
        public CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            Uri u = null;
            try
            {
                u = new Uri(request.Url);
            }
            catch (Exception)
            {
                // invalid uri
            }

            // A URL that Uri cannot parse is cancelled rather than loaded.
            if (u == null)
            {
                return CefReturnValue.Cancel;
            }


            // Only the upper-cased path is tested, so matching ignores case and the query string:
            // "/img/a.Png?x=1" has path "/IMG/A.PNG" and is blocked when images are off.
            var path = u.AbsolutePath.ToUpper();
            if (!_browser.AllowImages)
            {
                if (path.EndsWith(".JPG") || path.EndsWith(".JPEG") || path.EndsWith(".BMP") || path.EndsWith(".GIF") || path.EndsWith(".PNG"))
                {
                    return CefReturnValue.Cancel;
                } 
            }

            if (!_browser.AllowCss)
            {
                if (path.EndsWith(".CSS"))
                {
                    return CefReturnValue.Cancel;
                }
            }

            if (!_browser.AllowJavascript)
            {
                if (path.EndsWith(".JS"))
                {
                    return CefReturnValue.Cancel;
                }
            }

            if (!request.IsDisposed)
            {
                // Normalizes the stored Referer replacement before the headers below are copied
                // from it.
                checkRefererUrl(_browser);

                NameValueCollection headers = request.Headers;


                if (_browser.ReplacementHeaders != null)
                {
                        // Replacement headers overwrite any header of the same name already on the
                        // request.
                        foreach (KeyValuePair<string, string> kvp in _browser.ReplacementHeaders)
                        {
                            headers[kvp.Key] = kvp.Value;
                        }
                }


                // A non-empty Referrer property takes priority over a Referer header from the
                // replacement set.
                if (!String.IsNullOrEmpty(_browser.Referrer))
                {
                    if (headers.AllKeys.Contains("Referer"))
                        headers["Referer"] = _browser.Referrer;
                    else
                        headers.Add("Referer", _browser.Referrer);
                }


                // The referrer must also be set through SetReferrer; when none is present it is
                // cleared with a policy that trims the referrer on cross-origin transitions.
                if (headers.AllKeys.Contains("Referer"))
                {
                    request.SetReferrer(headers["Referer"], ReferrerPolicy.Default);

                }
                else
                {
                    request.SetReferrer("", ReferrerPolicy.ReduceReferrerGranularityOnTransitionCrossOrigin);

                }


                // Headers must be assigned back to the request for the edits above to apply.
                request.Headers = headers;
            }

            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    #region Post data
                    if (request.Method == "POST")
                    {
                        using (IPostData postData = request.PostData)
                        {
                            if (postData != null)
                            {
                                var elements = postData.Elements;
                                var charSet = request.GetCharSet();
                                foreach (var element in elements)
                                {
                                    if (element.Type == PostDataElementType.Bytes)
                                    {
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
            }

            return CefReturnValue.Continue;
        }

        private void checkRefererUrl(UBotWebBrowser browser)
        {


            if (browser.ReplacementHeaders != null)
            {
                if (browser.ReplacementHeaders.ContainsKey("Referer"))
                {
                    string url = browser.ReplacementHeaders["Referer"].ToLower();
                    if (!url.Contains("http://") && !url.Contains("https://"))
                        browser.ReplacementHeaders["Referer"] = String.Format("http://{0}", url);
                }


            }


        }

        public bool GetAuthCredentials(IWebBrowser browserControl, IBrowser browser, IFrame frame, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            string username = "";
            string password = "";

            // Proxy challenges use the proxy credentials only if both username and password are
            // set. Any other case falls back to the website pair, and if neither pair is complete,
            // empty strings are sent.
            if (isProxy && !String.IsNullOrEmpty(UBotWebBrowser.ProxyUsername) && !String.IsNullOrEmpty(UBotWebBrowser.ProxyPassword))
            {
                username = UBotWebBrowser.ProxyUsername;
                password = UBotWebBrowser.ProxyPassword;
            }
            else if (!String.IsNullOrEmpty(UBotWebBrowser.WebsiteUsername) && !String.IsNullOrEmpty(UBotWebBrowser.WebsitePassword))
            {
                username = UBotWebBrowser.WebsiteUsername;
                password = UBotWebBrowser.WebsitePassword;
            }
            if (!callback.IsDisposed)
            {
                callback.Continue(username,password);
            }
     
            // Returns true even when the callback was already disposed, which marks the challenge
            // as handled.
            return true;
        }

        public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
        }

        /// <summary>
        /// Disposing the callback and returning false refuses the storage quota request.
        /// </summary>
        public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, String originUrl, Int64 newSize, IRequestCallback callback)
        {
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                }
            }

            return false;
        }

        public void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref String newUrl)
        {
        }
        /// <summary>
        /// Only mailto links are handed to the operating system's protocol handler; every other
        /// external protocol is refused.
        /// </summary>
        public bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
        {
            
            return url.StartsWith("mailto");

        }

        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {
        }

        public bool OnResourceResponse(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return false;
        }
        public IResponseFilter GetResourceResponseFilter(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            return null;
        }

        public void OnResourceLoadComplete(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
        }

        public bool OnSelectClientCertificate(IWebBrowser chromiumWebBrowser, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            return false;
        }

        /// <summary>
        /// All cookies may be read and stored for every request.
        /// </summary>
        public bool CanGetCookies(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request)
        {
            return true;
        }

        public bool CanSetCookie(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, Cookie cookie)
        {
            return true;
        }
    }
}
