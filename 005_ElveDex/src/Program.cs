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
    public class CalvevoRenderHandler : IRenderHandler, IDisposable
    {
        private CalveVoWebBrowser browser;

        public Size popupSize;
        public Point popupPosition;

        public bool PopupOpen { get; protected set; }
        public BitmapBuffer BitmapBuffer { get; private set; }
        public BitmapBuffer PopupBuffer { get; private set; }
        public Size PopupSize { get { return popupSize; } }
        public Point PopupPosition { get { return popupPosition; } }
        public readonly Object BitmapLock = new Object();

        public CalvevoRenderHandler(CalveVoWebBrowser browser)
        {
            this.browser = browser;
            popupPosition = new Point();
            popupSize = new Size();

            BitmapBuffer = new BitmapBuffer(BitmapLock);
            PopupBuffer = new BitmapBuffer(BitmapLock);
        }

        public void Dispose()
        {
            browser = null;
        }

        public virtual ScreenInfo? GetScreenInfo()
        {
            ScreenInfo screenInfo = new ScreenInfo { DeviceScaleFactor = 1.0f };
            return screenInfo;
        }

        public virtual Rect? GetViewRect()
        {
            Size size = browser.Size;
            var rect = new Rect(0, 0, size.Width, size.Height);
            return rect;
        }

        public virtual bool GetScreenPoint(int viewX, int viewY, out int screenX, out int screenY)
        {
            screenX = viewX;
            screenY = viewY;
            return false;
        }

        public virtual void OnPaint(PaintElementType type, Rect dirtyRect, IntPtr buffer, int width, int height)
        {
            var targetBuffer = type == PaintElementType.Popup ? PopupBuffer : BitmapBuffer;
            targetBuffer.UpdateBuffer(width, height, buffer, dirtyRect);
        }

        public virtual void OnCursorChange(IntPtr cursor, CursorType type, CursorInfo customCursorInfo)
        {
            var dico = new Dictionary<CursorType, string>();
            dico.Add(CefSharp.Enums.CursorType.Pointer, "pointer");
            dico.Add(CefSharp.Enums.CursorType.Cross, "cross");
            dico.Add(CefSharp.Enums.CursorType.Hand, "hand");
            dico.Add(CefSharp.Enums.CursorType.IBeam, "ibeam");
            dico.Add(CefSharp.Enums.CursorType.Wait, "wait");
            dico.Add(CefSharp.Enums.CursorType.Help, "help");
            dico.Add(CefSharp.Enums.CursorType.EastResize, "east_resize");
            dico.Add(CefSharp.Enums.CursorType.NorthResize, "north_resize");
            dico.Add(CefSharp.Enums.CursorType.NorthEastResize, "northeast_resize");
            dico.Add(CefSharp.Enums.CursorType.NorthWestResize, "northwest_resize");
            dico.Add(CefSharp.Enums.CursorType.SouthResize, "south_resize");
            dico.Add(CefSharp.Enums.CursorType.SouthEastResize, "southeast_resize");
            dico.Add(CefSharp.Enums.CursorType.SouthWestResize, "southwest_resize");
            dico.Add(CefSharp.Enums.CursorType.WestResize, "west_resize");
            dico.Add(CefSharp.Enums.CursorType.NorthSouthResize, "northsouth_resize");
            dico.Add(CefSharp.Enums.CursorType.EastWestResize, "eastwest_resize");
            dico.Add(CefSharp.Enums.CursorType.NorthEastSouthWestResize, "northeast_southwest_resize");
            dico.Add(CefSharp.Enums.CursorType.NorthWestSouthEastResize, "northwest_southeast_resize");
            dico.Add(CefSharp.Enums.CursorType.ColumnResize, "column_resize");
            dico.Add(CefSharp.Enums.CursorType.RowResize, "row_resize");
            dico.Add(CefSharp.Enums.CursorType.MiddlePanning, "middle_panning");
            dico.Add(CefSharp.Enums.CursorType.EastPanning, "east_panning");
            dico.Add(CefSharp.Enums.CursorType.NorthPanning, "north_panning");
            dico.Add(CefSharp.Enums.CursorType.NorthEastPanning, "northeast_panning");
            dico.Add(CefSharp.Enums.CursorType.NorthWestPanning, "northwest_panning");
            dico.Add(CefSharp.Enums.CursorType.SouthPanning, "south_panning");
            dico.Add(CefSharp.Enums.CursorType.SouthEastPanning, "southeast_panning");
            dico.Add(CefSharp.Enums.CursorType.SouthWestPanning, "southwest_panning");
            dico.Add(CefSharp.Enums.CursorType.WestPanning, "west_panning");
            dico.Add(CefSharp.Enums.CursorType.Move, "move");
            dico.Add(CefSharp.Enums.CursorType.VerticalText, "vertical_text");
            dico.Add(CefSharp.Enums.CursorType.Cell, "cell");
            dico.Add(CefSharp.Enums.CursorType.ContextMenu, "context_menu");
            dico.Add(CefSharp.Enums.CursorType.Alias, "alias");
            dico.Add(CefSharp.Enums.CursorType.Progress, "progress");
            dico.Add(CefSharp.Enums.CursorType.NoDrop, "no_drop");
            dico.Add(CefSharp.Enums.CursorType.Copy, "copy");
            dico.Add(CefSharp.Enums.CursorType.None, "none");
            dico.Add(CefSharp.Enums.CursorType.NotAllowed, "not_allowed");
            dico.Add(CefSharp.Enums.CursorType.ZoomIn, "zoom_in");
            dico.Add(CefSharp.Enums.CursorType.ZoomOut, "zoom_out");
            dico.Add(CefSharp.Enums.CursorType.Custom, "custom");

            if (dico.ContainsKey(type))
                Program.AddBrowserCommand("cursor_changed", browser, dico[type]);
        }

        public virtual bool StartDragging(IDragData dragData, DragOperationsMask mask, int x, int y)
        {
            return false;
        }

        public virtual void UpdateDragCursor(DragOperationsMask operation)
        {
        }

        public virtual void OnPopupShow(bool show)
        {
            PopupOpen = show;
            if (!show)
                Program.AddBrowserCommand("popup_closed", browser);
        }

        public virtual void OnPopupSize(Rect rect)
        {
            popupPosition.X = rect.X;
            popupPosition.Y = rect.Y;
            popupSize.Width = rect.Width;
            popupSize.Height = rect.Height;
        }

        public virtual void OnImeCompositionRangeChanged(CefSharp.Structs.Range selectedRange, Rect[] characterBounds)
        {

        }
    }

    class CalvevoDownloadHandler : IDownloadHandler
    {
        CalveVoWebBrowser _browser;

        public CalvevoDownloadHandler(CalveVoWebBrowser browser)
        {
            _browser = browser;
        }

        public event EventHandler<DownloadItem> OnBeforeDownloadFired;

        public event EventHandler<DownloadItem> OnDownloadUpdatedFired;


        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            OnBeforeDownloadFired?.Invoke(this, downloadItem);
            string dllFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    callback.Continue(dllFile, false);
                }
            }

            Program.AddBrowserCommand("download_requested", _browser, dllFile, downloadItem.Id.ToString() , downloadItem.SuggestedFileName);
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            OnDownloadUpdatedFired?.Invoke(this, downloadItem);
            if (downloadItem.IsComplete)
            {
                Program.AddBrowserCommand("download_completed", _browser, downloadItem.Id.ToString());
            }
        }


    }

    class CalvevoFileDialogHandler : IDialogHandler
    {
        CalveVoWebBrowser _browser;

        public CalvevoFileDialogHandler(CalveVoWebBrowser browser)
        {
            _browser = browser;
            
        }

        public bool OnFileDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFileDialogMode mode, CefFileDialogFlags flags, string title, string defaultFilePath, List<string> acceptFilters, int selectedAcceptFilter, IFileDialogCallback callback)
        {
            if (!string.IsNullOrWhiteSpace(_browser.FileResponse))
            {
                string fileChosen = _browser.FileResponse;
                _browser.FileResponse = "";
                Program.AddBrowserCommand("file_chooser_requested", _browser, fileChosen, "");
                callback.Continue(selectedAcceptFilter, new List<string>() { fileChosen });
                return true;
            }

            _browser.EvaluateScriptAsync("uscript.getCurrentElementInfo()").ContinueWith(s =>
            {
                if (s.Result.Success)
                {
                    object result = s.Result.Result;
                    string variable = "";
                    string dialogtype = "";
                    string type = "";
                    
                    if (result is System.Dynamic.ExpandoObject)
                    {
                        IDictionary<string, Object> d = (IDictionary<string, object>)result;

                        if (d.ContainsKey("variable"))
                        {
                            variable = d["variable"].ToString();
                        }
                        if (d.ContainsKey("dialogtype"))
                        {
                            dialogtype = d["dialogtype"].ToString();
                        }
                        _browser.JsCallBack = callback;
                        if (string.IsNullOrWhiteSpace(dialogtype))
                        {
                            if (d.ContainsKey("type"))
                            {
                                dialogtype = d["type"].ToString();
                            }
                        }

                        if (string.IsNullOrWhiteSpace(dialogtype) && d.ContainsKey("type"))
                        {
                            dialogtype = "open";
                        }

                        string multiple = (mode == CefFileDialogMode.OpenMultiple) ? "1" : "0";

                        Program.WriteInCommand(_browser, new List<string>() {
                        dialogtype,
                        variable,
                        selectedAcceptFilter.ToString(),
                        multiple,
                        });
                        return;
                    }
                }
                callback.Continue(selectedAcceptFilter, new List<string>());
            });
            
            return true;

        }
    }

    public class PluginHandler
    {

        private readonly CalveVoWebBrowser _browser = null;

        public PluginHandler(CalveVoWebBrowser browser)
        {
            _browser = browser;
        }

        private bool OnBeforePluginLoad(string mimeType, string url, string topOriginUrl, WebPluginInfo pluginInfo, ref PluginPolicy pluginPolicy)
        {
            bool result = false;
            if (!_browser.AllowFlash)
            {
                result = pluginInfo.Name.ToLower().Contains("flash");
                pluginPolicy = PluginPolicy.Disable;
            }

            return result;
        }
    }

    public class RenderProcessMessageHandler : IRenderProcessMessageHandler
    {

        void IRenderProcessMessageHandler.OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node)
        {
            var nodeInfo = node == null ? "lost focus" : node.ToString();
            Program.LogText("OnFocusedNodeChanged() - " + nodeInfo);
        }

        void IRenderProcessMessageHandler.OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            frame.ExecuteJavaScriptAsync("document.addEventListener('DOMContentLoaded', function(){ boundObject.domReady(); });", "about:blank", 1);
        }

        public void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            
        }

        public void OnUncaughtException(IWebBrowser browserControl, IBrowser browser, IFrame frame, JavascriptException exception)
        {
            Program.LogText(exception.Message);
        }
    }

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

    public class FindableImage
    {
        public int width;
        public int height;
        public Emgu.CV.Mat target;
        IntPtr unmanagedPointer;


        public FindableImage(int w, int h, byte[] d)
        {
            width = w;
            height = h;
            unmanagedPointer = Marshal.AllocHGlobal(d.Length);
            Marshal.Copy(d, 0, unmanagedPointer, d.Length);
            target = new Emgu.CV.Mat(new Size(width, height), Emgu.CV.CvEnum.DepthType.Cv8U, 4, unmanagedPointer, 0);
        }


        public void Dispose()
        {
            Marshal.FreeHGlobal(unmanagedPointer);
        }
    }

    class CommandProcessor
    {
        public delegate JavascriptResponse EvaluateJS(CalveVoWebBrowser browser, string script);

        public static event EvaluateJS OnEvaluateJs = null;

        static object _mutex = new object();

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
                        if (browser != null)
                            browser.AllowPopups = c.Parameters[1];
                        break;

                    case ("get_cookies"):
                        var cm = new CookieMonster();
                        if (Cef.GetGlobalCookieManager().VisitAllCookies(cm))
                            cm.WaitForAllCookies();

                        var cookieString = new StringBuilder();
                        foreach (var cookie in cm.NamesValues)
                        {
                            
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
                            browser.FileResponseEvent.Set();
                        }
                        break;

                    case ("set_download_file"):
                      
                        if (browser != null)
                            browser.FileResponse = c.Parameters[1];
                        break;

                    case ("set_proxy_credentials"):
                        CalveVoWebBrowser.ProxyUsername = c.Parameters[0];
                        CalveVoWebBrowser.ProxyPassword = c.Parameters[1];
                        break;

                    case ("set_website_credentials"):
                        CalveVoWebBrowser.WebsiteUsername = c.Parameters[0];
                        CalveVoWebBrowser.WebsitePassword = c.Parameters[1];
                        break;

                    case ("set_log_level"):
                        var level = c.Parameters[0];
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
                            if (Convert.ToInt32(c.Parameters[1]) == 1)
                                browser.Forward();
                            else
                                browser.Back();
                        }
                        break;

                    case ("keepalive"):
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
                            ExecuteJSWithREsult(browser, c.Parameters[1]);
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
                        Program.LogText("IN DEFAULT: UNIMPLEMENTED: " + c.Name);
                        break;
                }
            }
            catch (Exception e)
            {
                Program.LogError(e, false);
            }
        }

        private static void ShowFileChooser(CalveVoWebBrowser browser, string dialogType, string variable, string selectedAcceptFilter, string multiple)
        {
            List<string> fileChosen = new List<string>();
            bool MultipleBool = multiple == "1";
            bool fileChoosen = false;
            Form onTop = new Form();
            onTop.WindowState = FormWindowState.Maximized;
            onTop.Visible = false;
            onTop.TopMost = true;
            if (dialogType.ToLower() == "open" || dialogType.ToLower() == "file")
            {
                if (MultipleBool)
                {
                    OpenFileDialog folderBrowser = new OpenFileDialog();
                    folderBrowser.Multiselect = true;
                    if (folderBrowser.ShowDialog(onTop) == DialogResult.OK)
                    {
                        fileChosen.AddRange(folderBrowser.FileNames);
                        fileChoosen = true;
                    }
                }
                else
                {
                    OpenFileDialog folderBrowser = new OpenFileDialog();

                    if (folderBrowser.ShowDialog(onTop) == DialogResult.OK)
                    {
                        fileChosen.Add(folderBrowser.FileName);
                        fileChoosen = true;
                    }
                }
            }
            else if (dialogType.ToLower() == "save")
            {
                SaveFileDialog dlg = new SaveFileDialog();
                if (dlg.ShowDialog(onTop) == DialogResult.OK)
                {
                    fileChosen.Add(dlg.FileName);
                    fileChoosen = true;
                }
            }

            browser.JsCallBack?.Continue(Convert.ToInt32(selectedAcceptFilter), fileChosen);

            if (fileChoosen)
                if (fileChosen.Count > 0)
                    Program.AddBrowserCommand("file_chooser_requested", browser, fileChosen[0], variable);
            onTop.Dispose();
        }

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

                if (proxyServer != "auto")
                    settings.CefCommandLineArgs.Add("proxy-server", proxyServer);

                CefSharpSettings.WcfEnabled = true;
                CefSharpSettings.LegacyJavascriptBindingEnabled = true;
                var bphandler = new CalvevoBrowserProcessHandler();
                Cef.Initialize(settings, true, bphandler);

                var b = Program.CreateNewBrowser();
                b.AllowFlash = enableFlash;

                while (!b.IsBrowserInitialized)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            catch (Exception e)
            {
                Program.LogText(e.Message);
            }
        }

        public static JavascriptResponse ExecuteJSWithREsult(CalveVoWebBrowser browser, string script)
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

        private static void GetFullBrowserImage(Command c, CalveVoWebBrowser browser)
        {
            try
            {
                browser.OldSize = browser.Size;
                var FullSize = browser.GetBrowserFullSize().Result;

                browser.RenderPaused = false;
                browser.IsTakingScreenShot = true;
                browser.Size = FullSize;
                Thread.Sleep(1000);
                int count = 0;
                while (FullSize.Height != browser.LastRenderSize.Height && count++ < 1000)
                {
                    browser.GetBrowserHost().WasResized();
                   
                    Thread.Sleep(10);
                }
   
                Program.AddBrowserDataCommand("image_received", browser, browser.LastRender, browser.LastRenderSize.Width, browser.LastRenderSize.Height);
                if (!browser.FindingImage)
                {
                    browser.RenderPaused = false;
                    browser.Size = browser.OldSize;
                }
                browser.IsTakingScreenShot = false;
            }
            catch (Exception)
            {
                browser.Size = browser.OldSize;
                browser.RenderPaused = false;
            }
        }

        private static void WaitForPageLoaded(CalveVoWebBrowser browser)
        {
            int count = 0;
            int timeout = Program.WatchTimeout;
            while (browser != null && browser.IsLoading && count < timeout)
            {
                System.Threading.Thread.Sleep(100);
                count++;
            }
        }

        private static void OnResize(CalveVoWebBrowser browser, Command c)
        {
            if (browser != null)
            {
                int width = Convert.ToInt32(c.Parameters[1]);
                int height = Convert.ToInt32(c.Parameters[2]);
                browser.Size = new Size(width, height);
            }
        }

        private static string UpdateJQuery(string cParameter)
        {
            string _separator = "(window);";
            string[] stringSeparators = new string[] { _separator };
            string dep = ElveDex.Properties.Resources.ResourceManager.GetString("JQuery");
            
            var dot = cParameter.Split(stringSeparators, 2, System.StringSplitOptions.RemoveEmptyEntries);
            return dep + "\n\n" + dot[1];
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
                int x = Convert.ToInt32(Convert.ToDouble(c.Parameters[1]));
                int y = Convert.ToInt32(Convert.ToDouble(c.Parameters[2]));
                browser.MousePosition = new Point(x, y);
            }
        }

        private static void OnMouseClickEvent(CalveVoWebBrowser browser, Command c)
        {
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
