using CefSharp;

namespace ElveDex
{
    /// <summary>
    /// Answers every page dialog at once as accepted, so no page waits on one. Confirms get true,
    /// prompts get an empty answer, and leaving the page is always allowed.
    /// </summary>
    class JsDialogHandler : IJsDialogHandler
    {


       

        public bool OnJSAlert(IWebBrowser browser, string url, string message)
        {
            return true;
        }

        public bool OnJSBeforeUnload(IWebBrowser browser, string message, bool isReload, out bool allowUnload)
        {
            allowUnload = true;
            return true;
        }

        public bool OnJSConfirm(IWebBrowser browser, string url, string message, out bool retval)
        {
            retval = true;
            return true;
        }

        public bool OnJSPrompt(IWebBrowser browser, string url, string message, string defaultValue, out bool retval, out string result)
        {
            result = "";
            retval = true;
            return true;
        }

        public bool OnJSDialog(IWebBrowser browserControl, IBrowser browser, string originUrl, string acceptLang, 
            CefJsDialogType dialogType, string messageText, string defaultPromptText, 
            IJsDialogCallback callback, ref bool suppressMessage)
        {
            // The callback is continued and then disposed. Returning true tells the engine the
            // dialog was handled here.
            using (callback)
            {
                callback.Continue(true);
            }
            return true;
        }

        public bool OnJSBeforeUnload(IWebBrowser browserControl, IBrowser browser, string message, bool isReload, IJsDialogCallback callback)
        {
            using (callback)
            {
                callback.Continue(true);
            }
            return true;
        }

        public void OnResetDialogState(IWebBrowser browserControl, IBrowser browser)
        {
           
        }

        public void OnDialogClosed(IWebBrowser browserControl, IBrowser browser)
        {


        }

        public bool OnJSDialog(IWebBrowser browserControl, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText,  
            string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage)
        {
            using (callback)
            {
                callback.Continue(true);
            }
            return true;
        }
    }
}
