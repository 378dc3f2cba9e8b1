using CefSharp;
using CefSharp.Enums;
using CefSharp.Structs;
using ProcessMessaging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElveDex;

namespace ElveDex
{
    /// <summary>
    /// Runs the commands the host sends. Commands aimed at a browser read their arguments from
    /// Parameters[1] on. start, remove_webview and the credential and log commands read from
    /// Parameters[0]. Several commands block the calling thread with waits, sleeps or dialogs.
    /// </summary>
    class CommandProcessor
    {
        /// <summary>
        /// Whoever subscribes to OnEvaluateJs runs the scripts for execute_javascript_with_result.
        /// With no subscriber the result is null.
        /// </summary>
        public delegate JavascriptResponse EvaluateJS(CalveVoWebBrowser browser, string script);

        public static event EvaluateJS OnEvaluateJs = null;

        static object _mutex = new object();

        /// <summary>
        /// Any exception ends only this command and is logged, for example a missing parameter or a
        /// bool that does not parse. browser may be null; every browser command then does nothing.
        /// </summary>
        public static void ProcessCommand(Command c, CalveVoWebBrowser browser)
        {
            try
            {
                switch (c.Name)
                {
                    case ("show_dev_tools"):
                        if (browser != null)
                            browser.ShowDevTools();
                        break;

                    case ("get_full_browser_image"):
                        if (browser != null)
                            GetFullBrowserImage(c, browser);
                        break;

                    case ("set_browser_full_height"):
                        break;

                    case ("reset_browser_height"):
                        if (browser != null)
                            browser.ResetBrowserHeight();
                        break;

                    case ("add_webview"):
                        
                        // While ByPassWebView is set, one add_webview is dropped and the flag is
                        // cleared, so the next one creates a browser.
                        if (Program.ByPassWebView)
                        {
                            Program.ByPassWebView = false;
                            break;
                            
                        }

                        Program.CreateNewBrowser();
                        break;

                    case ("remove_webview"):
                        Program.RemoveBrowser(Convert.ToInt32(c.Parameters[0]));
                        break;

                    case ("load_html"):
                        if (browser != null)
                            browser.LoadHtml(c.Parameters[1]);
                        break;

                    case ("clear_cookies"):
                        // The returned task is not awaited, so the command ends before the cookies
                        // are gone.
                        Cef.GetGlobalCookieManager().DeleteCookiesAsync("", "");
                        break;

                    case ("focus"):
                        if (browser != null)
                            browser.Focus = true;
                        break;

                    case ("unfocus"):
                        if (browser != null)
                            browser.Focus = false;
                        break;

                    case ("set_header"):
                        if (browser != null)
                        {
                            // ReplacementHeaders is null until the first set_header and again
                            // after reset_headers. A repeated header name replaces the earlier
                            // value.
                            if (browser.ReplacementHeaders == null)
                                browser.ReplacementHeaders = new Dictionary<string, string>();

                            browser.ReplacementHeaders[c.Parameters[1]] = c.Parameters[2];
                        }
                        break;

                    case ("reset_headers"):
                        if (browser != null)
                            browser.ReplacementHeaders = null;
                        break;

                    case ("set_zoom"):
                        break;

                    case ("set_referrer"):
                        if (browser != null)
                            browser.Referrer = c.Parameters[1];
                        break;

                    case ("set_visible"):
                        if (browser != null)
                            browser.Visible = bool.Parse(c.Parameters[1]);
                        break;

                    case ("set_allow_css"):
                        if (browser != null)
                            browser.AllowCss = bool.Parse(c.Parameters[1]);
                        break;

                    case ("set_allow_javascript"):
                        if (browser != null)
                            browser.AllowJavascript = bool.Parse(c.Parameters[1]);
                        break;

                    case ("set_allow_images"):
                        if (browser != null)
                            browser.AllowImages = bool.Parse(c.Parameters[1]);
                        break;

                    case ("set_allow_popups"):
                        // AllowPopups takes the raw text. The other allow flags must parse as true
                        // or false.
                        if (browser != null)
                            browser.AllowPopups = c.Parameters[1];
                        break;

                    case ("get_cookies"):
                        var cm = new CookieCollector();
                        // Waits only when the visit started; otherwise the host gets an empty
                        // string. The wait has no timeout and ends only when the collector's event
                        // is set.
                        if (Cef.GetGlobalCookieManager().VisitAllCookies(cm))
                            cm.WaitForAllCookies();

                        var cookieString = new StringBuilder();
                        foreach (var cookie in cm.NamesValues)
                        {
                            
                            // Cookies with blank names are left out. Cookies a=1 and b=2 give
                            // "a=1; b=2; ", with a trailing separator.
                            if (!string.IsNullOrWhiteSpace(cookie.Item1))
                                cookieString.Append(cookie.Item1 + "=" + cookie.Item2 +"; ");
                        }
                        Program.AddCommand("cookies_received", cookieString.ToString());
                        break;

                    case ("close_page"):
                        break;

                    case ("choose_file"):
                        if (browser != null)
                        {
                            // Releases whatever waits on FileResponseEvent.
                            browser.FileResponseEvent.Set();
                        }
                        break;

                    case ("set_download_file"):
                      
                        if (browser != null)
                            browser.FileResponse = c.Parameters[1];
                        break;

                    case ("set_proxy_credentials"):
                        // These are static, so they apply to every browser.
                        CalveVoWebBrowser.ProxyUsername = c.Parameters[0];
                        CalveVoWebBrowser.ProxyPassword = c.Parameters[1];
                        break;

                    case ("set_website_credentials"):
                        CalveVoWebBrowser.WebsiteUsername = c.Parameters[0];
                        CalveVoWebBrowser.WebsitePassword = c.Parameters[1];
                        break;

                    case ("set_log_level"):
                        var level = c.Parameters[0];
                        // Only "off" changes anything. Any other level leaves LOGGING_ENABLED as
                        // it is and never turns logging back on.
                        if (level == "off")
                        {
                            Program.LOGGING_ENABLED = false;
                            break;
                        }
                        break;

                    case ("set_browser_property"):
                        break;

                    case ("select_popup_item"):
                        break;

                    case ("go_to_history_offset"):
                        if (browser != null)
                        {
                            // Only an offset of exactly 1 goes forward. Any other value, such as 2
                            // or -3, goes back a single step.
                            if (Convert.ToInt32(c.Parameters[1]) == 1)
                                browser.Forward();
                            else
                                browser.Back();
                        }
                        break;

                    case ("keepalive"):
                        // A fresh stopwatch marks the time of the last keepalive.
                        Program._watch = Stopwatch.StartNew();
                        break;

                    case ("key_press"):
                    case ("key_down"):
                    case ("key_up"):
                        OnKeyEvent(browser, c);
                        break;

                    case ("mouse_wheel"):
                        OnMouseWheelEvent(browser, c);
                        break;

                    case ("mouse_up"):
                    case ("mouse_down"):
                        OnMouseClickEvent(browser, c);
                        break;

                    case ("mouse_move"):
                        OnMouseMoveEvent(browser, c);
                        break;

                    case ("refresh"):
                        if (browser != null)
                            browser.Reload();
                        break;

                    case ("stop"):
                        if (browser != null)
                            browser.Stop();
                        break;

                    case ("navigate"):
                        if (browser != null)
                        {
                            // Stops the current load before the new one starts.
                            browser.Stop();
                            browser.Load(c.Parameters[1]);
                        }
                        break;

                    case ("resize"):
                        if (browser != null)
                            OnResize(browser, c);
                        break;

                    case ("undo"):
                        if (browser != null)
                            browser.Undo();
                        break;

                    case ("redo"):
                        if (browser != null)
                            browser.Redo();
                        break;

                    case ("cut"):
                        if (browser != null)
                            browser.Cut();
                        break;

                    case ("copy"):
                        if (browser != null)
                            browser.Copy();
                        break;

                    case ("paste"):
                        if (browser != null)
                            browser.Paste();
                        break;

                    case ("delete"):
                        if (browser != null)
                            browser.Delete();
                        break;

                    case ("select_all"):
                        if (browser != null)
                            browser.SelectAll();
                        break;

                    case ("start"):
                        OnStartCommand(c);
                        break;

                    case ("execute_javascript"):
                        if (browser != null)
                        {
                            // Waits at most WatchTimeout polls of 100 ms for loading to end, then
                            // runs the script anyway. The size check comes first, so an image
                            // search is marked or ended before the script runs.
                            WaitForPageLoaded(browser);
                            CheckIfBrowserHasToResetSize(browser, c.Parameters[1]);
                            browser.ExecuteScriptAsync(c.Parameters[1]);
                        }
                        break;

                    case ("execute_javascript_with_result"):
                        if (browser != null)
                        {
                            WaitForPageLoaded(browser);
                            CheckIfBrowserHasToResetSize(browser, c.Parameters[1]);
                            ExecuteJSWithResult(browser, c.Parameters[1]);
                        }
                        break;

                    case ("file_chooser"):
                        if (browser != null)
                        {
                            ShowFileChooser(browser, c.Parameters[1], c.Parameters[2], c.Parameters[3], c.Parameters[4]);
                        }
                        break;

                    case ("kill"):
                        Program.CleanUp();
                        break;

                    default:
                        // Unknown names are only logged, never treated as errors.
                        Program.LogText("IN DEFAULT: UNIMPLEMENTED: " + c.Name);
                        break;
                }
            }
            catch (Exception e)
            {
                Program.LogError(e, false);
            }
        }

        /// <summary>
        /// dialogType "open" or "file" (any case) picks files to open and "save" picks one to save.
        /// Any other type shows nothing and continues with an empty list. multiple counts as true
        /// only for "1". The callback is continued even on cancel, with no files.
        /// </summary>
        private static void ShowFileChooser(CalveVoWebBrowser browser, string dialogType, string variable, string selectedAcceptFilter, string multiple)
        {
            List<string> fileChosen = new List<string>();
            bool MultipleBool = multiple == "1";
            bool accepted = false;
            // The dialog's owner is a hidden, maximised, topmost form, so the dialog opens above
            // other windows. The form is disposed at the end.
            Form onTop = new Form();
            onTop.WindowState = FormWindowState.Maximized;
            onTop.Visible = false;
            onTop.TopMost = true;
            if (dialogType.ToLower() == "open" || dialogType.ToLower() == "file")
            {
                if (MultipleBool)
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Multiselect = true;
                    if (dlg.ShowDialog(onTop) == DialogResult.OK)
                    {
                        fileChosen.AddRange(dlg.FileNames);
                        accepted = true;
                    }
                }
                else
                {
                    OpenFileDialog dlg = new OpenFileDialog();

                    if (dlg.ShowDialog(onTop) == DialogResult.OK)
                    {
                        fileChosen.Add(dlg.FileName);
                        accepted = true;
                    }
                }
            }
            else if (dialogType.ToLower() == "save")
            {
                SaveFileDialog dlg = new SaveFileDialog();
                if (dlg.ShowDialog(onTop) == DialogResult.OK)
                {
                    fileChosen.Add(dlg.FileName);
                    accepted = true;
                }
            }

            // selectedAcceptFilter must be integer text; Convert.ToInt32 throws on other text.
            browser.JsCallBack?.Continue(Convert.ToInt32(selectedAcceptFilter), fileChosen);

            // Only the first chosen file is reported to the host, even when several were picked.
            if (accepted)
                if (fileChosen.Count > 0)
                    Program.AddBrowserCommand("file_chooser_requested", browser, fileChosen[0], variable);
            onTop.Dispose();
        }

        /// <summary>
        /// Runs once; a start after the engine is initialized is ignored. Parameters: 0 persistent
        /// script, 1 user agent, 2 enable Flash, 4 font name, 5 proxy, 6 proxy server, 8 disable
        /// GPU. Indices 3 and 7 are not read. Too few parameters gives an exception that is logged,
        /// and the engine stays uninitialized.
        /// </summary>
        private static void OnStartCommand(Command c)
        {
            if (Cef.IsInitialized)
                return;
            try
            {
                Program.PersistentJS = UpdateJQuery(c.Parameters[0]) + "\n\nvar persistentJSisLoaded = true;";

                string userAgent = c.Parameters[1];

                bool enableFlash = Boolean.Parse(c.Parameters[2]);
                string FontName = c.Parameters[4];
                string proxy = c.Parameters[5];
                string proxyServer = c.Parameters[6];

                bool disablegpu = Boolean.Parse(c.Parameters[8]);

                Cef.EnableHighDPISupport();

                var settings = new CefSettings()
                {
                    LocalesDirPath = @".\locales",
                    
                };
                // The user agent is set only when it differs from this fixed string. Sending that
                // string keeps the engine's default.
                if (userAgent != "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.1 (KHTML, like Gecko) Chrome/21.0.1180.83 Safari/537.1")
                    settings.UserAgent = userAgent;

                if (enableFlash)
                {
                    settings.CefCommandLineArgs.Add("debug-plugin-loading", "1");
                    settings.CefCommandLineArgs.Add("allow-outdated-plugins", "1");
                    settings.CefCommandLineArgs.Add("always-authorize-plugins", "1");
                    //Required flash support, details unknown
                    settings.CefCommandLineArgs.Add("enable-npapi", "1");
                    //PepperFlash details https://github.com/cefsharp/CefSharp/wiki/General-Usage#system-flash-player-support
                    settings.CefCommandLineArgs["enable-system-flash"] = "1";
                }

                settings.SetOffScreenRenderingBestPerformanceArgs();
                settings.LogSeverity = LogSeverity.Error;

                // "auto" adds no proxy switch, leaving the engine to choose the proxy.
                if (proxyServer != "auto")
                    settings.CefCommandLineArgs.Add("proxy-server", proxyServer);

                // These global switches are set before Cef.Initialize and before the first browser
                // is created below.
                CefSharpSettings.WcfEnabled = true;
                CefSharpSettings.LegacyJavascriptBindingEnabled = true;
                Cef.Initialize(settings, true, new CalvevoBrowserProcessHandler());

                // start creates the first browser itself; AllowFlash is applied to it after
                // creation.
                var b = Program.CreateNewBrowser();
                b.AllowFlash = enableFlash;

                // Polls every 100 ms with no time limit, so this command blocks until the browser
                // is ready.
                while (!b.IsBrowserInitialized)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, not the stack trace.
                Program.LogText(e.Message);
            }
        }

        /// <summary>
        /// Returns null when browser is null or nobody handles OnEvaluateJs. The size check repeats
        /// the one in ProcessCommand. The second run changes nothing, because the first already set
        /// or cleared FindingImage.
        /// </summary>
        public static JavascriptResponse ExecuteJSWithResult(CalveVoWebBrowser browser, string script)
        {
            if (browser != null)
            {
                if (OnEvaluateJs != null)
                {
                    CheckIfBrowserHasToResetSize(browser, script);
                    return OnEvaluateJs(browser, script);
                }
            }
            return null;
        }

        /// <summary>
        /// A script containing "___IMAGE___" starts an image search, during which
        /// GetFullBrowserImage leaves the view at full size. While a search is on, a script with
        /// uscript.clearChosen, continueClick or foundImageFailed ends it. The size saved in
        /// OldSize then comes back and rendering resumes.
        /// </summary>
        private static void CheckIfBrowserHasToResetSize(CalveVoWebBrowser browser, string script)
        {
            if (script.Contains("___IMAGE___"))
            {
				browser.FindingImage = true;
            }
            else if (browser.FindingImage && ((script.Contains("uscript.clearChosen") || script.Contains("continueClick") || script.Contains("foundImageFailed"))))
            {
                browser.Size = browser.OldSize;
                browser.RenderPaused = false;
                browser.IsTakingScreenShot = false;
                browser.FindingImage = false;
                browser.Size = browser.OldSize;
            }
        }

        /// <summary>
        /// Saves the current size in OldSize, grows the view to the full page, and sends the last
        /// render as image_received.
        /// </summary>
        private static void GetFullBrowserImage(Command c, CalveVoWebBrowser browser)
        {
            try
            {
                browser.OldSize = browser.Size;
                // .Result blocks until the full size is known.
                var FullSize = browser.GetBrowserFullSize().Result;

                browser.RenderPaused = false;
                browser.IsTakingScreenShot = true;
                browser.Size = FullSize;
                // Allows one second for the first repaint, then up to 1000 polls of 10 ms (about
                // 10 s more) for the render height to match. The image is sent whether or not it
                // matches.
                Thread.Sleep(1000);
                int count = 0;
                while (FullSize.Height != browser.LastRenderSize.Height && count++ < 1000)
                {
                    browser.GetBrowserHost().WasResized();
                   
                    Thread.Sleep(10);
                }
   
                Program.AddBrowserDataCommand("image_received", browser, browser.LastRender, browser.LastRenderSize.Width, browser.LastRenderSize.Height);
                // During an image search the full size stays until CheckIfBrowserHasToResetSize
                // sees an end marker.
                if (!browser.FindingImage)
                {
                    browser.RenderPaused = false;
                    browser.Size = browser.OldSize;
                }
                browser.IsTakingScreenShot = false;
            }
            catch (Exception)
            {
                // On any failure the old size comes back and rendering resumes.
                browser.Size = browser.OldSize;
                browser.RenderPaused = false;
            }
        }

        /// <summary>
        /// Waits up to WatchTimeout × 100 ms; a WatchTimeout of 300 gives 30 s. It returns even if
        /// the page is still loading.
        /// </summary>
        private static void WaitForPageLoaded(CalveVoWebBrowser browser)
        {
            int count = 0;
            while (browser != null && browser.IsLoading && count < Program.WatchTimeout)
            {
                System.Threading.Thread.Sleep(100);
                count++;
            }
        }

        private static void OnResize(CalveVoWebBrowser browser, Command c)
        {
            if (browser != null)
            {
                // Width and height must be integer text; "12.5" throws.
                int width = Convert.ToInt32(c.Parameters[1]);
                int height = Convert.ToInt32(c.Parameters[2]);
                browser.Size = new Size(width, height);
            }
        }

        /// <summary>
        /// Replaces everything before the first "(window);" with the bundled jQuery resource and
        /// keeps the rest. "X(window);Y(window);Z" gives jQuery + "\n\n" + "Y(window);Z". Without
        /// the separator there is only one part, parts[1] throws, and start logs the error.
        /// </summary>
        private static string UpdateJQuery(string cParameter)
        {
            string[] stringSeparators = new string[] { "(window);" };
            string dep = ElveDex.Properties.Resources.ResourceManager.GetString("JQuery");
            
            var parts = cParameter.Split(stringSeparators, 2, System.StringSplitOptions.RemoveEmptyEntries);
            return dep + "\n\n" + parts[1];
        }

        private static void OnKeyEvent(CalveVoWebBrowser browser, Command c)
        {
            switch (c.Name)
            {
                case ("key_press"):
                    if (browser != null)
                        browser.KeyPress(Convert.ToInt32(c.Parameters[1]));
                    break;

                case ("key_down"):
                    if (browser != null)
                        browser.KeyDown(Convert.ToInt32(c.Parameters[1]));
                    break;

                case ("key_up"):
                    if (browser != null)
                        browser.KeyUp(Convert.ToInt32(c.Parameters[1]));
                    break;
            }
        }

        private static void OnMouseWheelEvent(CalveVoWebBrowser browser, Command c)
        {
            if (browser != null)
                browser.SendMouseWheelEvent(0, 0, 0, Convert.ToInt32(c.Parameters[1]), browser.GetModifiers());
        }

        private static void OnMouseMoveEvent(CalveVoWebBrowser browser, Command c)
        {
            if (browser != null)
            {
                // Coordinates may be fractional. They are parsed with the current culture's
                // decimal separator and rounded half to even, so 2.5 gives 2 and 3.5 gives 4.
                int x = Convert.ToInt32(Convert.ToDouble(c.Parameters[1]));
                int y = Convert.ToInt32(Convert.ToDouble(c.Parameters[2]));
                browser.MousePosition = new Point(x, y);
            }
        }

        private static void OnMouseClickEvent(CalveVoWebBrowser browser, Command c)
        {
            // Only the left button's state is kept: mouse_down sets it and mouse_up clears it.
            bool pressed = true;
            switch (c.Name)
            {
                case ("mouse_down"):
                    pressed = true;
                    break;

                case ("mouse_up"):
                    pressed = false;
                    break;

                default:
                    return;
            }
            if (browser != null)
                browser.MouseLeftDown = pressed;
        }

        private static void LogCommand(Command c)
        {
            string partcmd = "";

            string result = String.Format("Command: {0} Params: {1}", c.Name, partcmd);

            LogMsg(result);
        }

        public static async Task LogMsg(string msg)
        {
            lock (_mutex)
            {
                string eln = String.Format("{0}", String.Concat(Enumerable.Repeat("*", 10)));
                string outMsg = String.Format("\n{0}\n{1:hhmmssfff} {2}\n{3}\n", eln, DateTime.Now, msg, eln);
               
                string file = @"C:\Users\jdoe\AppData\Roaming\CalveVo Studio\tmpLog.txt";
            }
        }
    }
}
