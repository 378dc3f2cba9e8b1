/*
 * Handles focus callbacks from the embedded Chromium browser for one UBotWebBrowser, flagging that
 * browser as focused whenever focus is gained, requested or handed off.
 */
using CefSharp;

namespace ElveDex
{
    public class FocusHandler : IFocusHandler
    {
        private readonly UBotWebBrowser _browser;
        public FocusHandler(UBotWebBrowser browser)
        {
            _browser = browser;
        }

        public void OnGotFocus(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {
            _browser.Focus = true;
        }

        public virtual bool OnSetFocus(CefFocusSource source)
        {
            //return true if this is not a user action
            return source == CefFocusSource.FocusSourceNavigation;
        }

        /// <summary>
        /// Returning true cancels the focus change, so focus requests caused by navigation are
        /// refused while other requests go through; the browser is flagged as focused in both
        /// cases.
        /// </summary>
        public bool OnSetFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFocusSource source)
        {
            _browser.Focus = true;
            return source == CefFocusSource.FocusSourceNavigation;
        }

        public void OnTakeFocus(IWebBrowser chromiumWebBrowser, IBrowser browser, bool next)
        {
            _browser.Focus = true;
        }

    }
}
