/*
 * Intercepts popups from a UBotWebBrowser. Every popup is suppressed by returning true. When the
 * browser's popup setting reads "in new window", the target URL is first opened in a fresh browser
 * from Program, and an "external_link_requested" command naming the source browser and URL is
 * queued.
 */
using CefSharp;
using System;
using System.Threading;

namespace ElveDex
{
    public class LifespanHandler : ILifeSpanHandler
    {
        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            newBrowser = null;
            // The cast throws if the control is not a UBotWebBrowser, and it sits outside the try
            // block.
            UBotWebBrowser wb = (UBotWebBrowser)browserControl;
            if (wb.AllowPopups.ToLower() == "in new window")
            {
                try
                {
					newBrowser = Program.CreateNewBrowser();
                    Thread.Sleep(5);
                    newBrowser.Load(targetUrl);

                    // trigger the external_link_requested
                    Program.ByPassWebView = true;
                    Program.AddBrowserCommand("external_link_requested", wb, targetUrl);

                }
                catch (Exception e )
                {
                    Program.LogError(e);
                }

                return true;

            }
            else
                return true;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
        }

        /// <summary>
        /// Returning false lets the close proceed normally.
        /// </summary>
        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            return false;
        }

        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
        }
    }
}
