// Stand-in for CefSharp (the Chromium Embedded Framework for .NET), which no registry serves here.
// This file holds the plain types ElveDex names: the engine's settings, the handler and callback
// interfaces with the members this stand-in calls, and the enums and structs. The page work itself
// is done by ChromiumWebBrowser.cs, which hands it to Debian's headless Chromium through Selenium.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CefSharp
{
    public enum LogSeverity { Default, Verbose, Info, Warning, Error, Disable = 99 }

    /// <summary>Engine settings; each command-line argument becomes a switch of the Chromium process.</summary>
    public class CefSettings
    {
        public string LocalesDirPath { get; set; }
        public string UserAgent { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public Dictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Sets only the two GPU switches. CefSharp's own method also adds further switches for
        /// off-screen rendering.
        /// </summary>
        public void SetOffScreenRenderingBestPerformanceArgs()
        {
            CefCommandLineArgs["disable-gpu"] = "1";
            CefCommandLineArgs["disable-gpu-compositing"] = "1";
        }
    }

    public static class CefSharpSettings
    {
        public static bool WcfEnabled { get; set; }
        public static bool LegacyJavascriptBindingEnabled { get; set; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public class JavascriptException
    {
        public string Message { get; set; }
    }

    public class Cookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
    }

    public class DownloadItem
    {
        public int Id { get; set; }
        public string SuggestedFileName { get; set; }
        public bool IsComplete { get; set; }
    }

    public class WebPluginInfo
    {
        public string Name { get; set; }
    }

    public enum PluginPolicy { Allow, DetectImportant, Block, Disable }
    public enum CefFocusSource { FocusSourceNavigation, FocusSourceSystem }
    public enum CefFileDialogMode { Open, OpenMultiple, OpenFolder, Save }
    [Flags] public enum CefFileDialogFlags { None = 0, OverwritePrompt = 1, HideReadOnly = 2 }
    public enum CefJsDialogType { Alert, Confirm, Prompt }
    public enum WindowOpenDisposition { Unknown, CurrentTab, SingletonTab, NewForegroundTab, NewBackgroundTab, NewPopup, NewWindow }
    public enum CefReturnValue { Cancel, Continue, ContinueAsync }
    public enum CefErrorCode { None = 0, Aborted = -3 }
    public enum CefTerminationStatus { AbnormalTermination, ProcessWasKilled, ProcessCrashed }
    public enum UrlRequestStatus { Unknown, Success, IoPending, Canceled, Failed }
    public enum PostDataElementType { Empty, Bytes, File }
    public enum ReferrerPolicy { Default, ReduceReferrerGranularityOnTransitionCrossOrigin, NoReferrer }
    public enum KeyEventType { RawKeyDown, KeyDown, KeyUp, Char }
    public enum MouseButtonType { Left, Middle, Right }

    [Flags]
    public enum CefEventFlags
    {
        None = 0, CapsLockOn = 1, ShiftDown = 2, ControlDown = 4, AltDown = 8,
        LeftMouseButton = 16, MiddleMouseButton = 32, RightMouseButton = 64
    }

    public struct KeyEvent
    {
        public KeyEventType Type { get; set; }
        public int WindowsKeyCode { get; set; }
        public CefEventFlags Modifiers { get; set; }
    }

    public interface IWebBrowser : IDisposable
    {
        bool IsBrowserInitialized { get; }
        bool IsLoading { get; }
        void Load(string url);
    }

    public interface IBrowser { }
    public interface IBrowserSettings { }
    public interface IPopupFeatures { }
    public interface IWindowInfo { }
    public interface IDragData { }
    public interface ISslInfo { }
    public interface IResponse { }
    public interface IResponseFilter { }

    public interface IFrame
    {
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
    }

    public interface IDomNode { }

    public interface IBrowserHost
    {
        void WasResized();
        void SetFocus(bool focus);
        void SendKeyEvent(KeyEvent keyEvent);
        void SendMouseMoveEvent(int x, int y, bool mouseLeave, CefEventFlags modifiers);
        void SendMouseClickEvent(int x, int y, MouseButtonType mouseButtonType, bool mouseUp, int clickCount, CefEventFlags modifiers);
        void SendMouseWheelEvent(int x, int y, int deltaX, int deltaY, CefEventFlags modifiers);
        void WasHidden(bool hidden);
    }

    public interface ICallback : IDisposable
    {
        bool IsDisposed { get; }
    }

    public interface ICompletionCallback : IDisposable
    {
        bool IsDisposed { get; }
        void OnComplete();
    }

    public interface IRequestCallback : ICallback { }
    public interface IBeforeDownloadCallback : ICallback { void Continue(string downloadPath, bool showDialog); }
    public interface IDownloadItemCallback : ICallback { }
    public interface ISelectClientCertificateCallback : ICallback { }
    public interface IAuthCallback : ICallback { void Continue(string username, string password); }
    public interface IJsDialogCallback : IDisposable { void Continue(bool success); }

    public interface IFileDialogCallback : IDisposable
    {
        void Continue(int selectedAcceptFilter, List<string> filePaths);
    }

    public interface IPostDataElement
    {
        PostDataElementType Type { get; }
    }

    public interface IPostData : IDisposable
    {
        IList<IPostDataElement> Elements { get; }
    }

    public interface IRequest
    {
        string Url { get; }
        string Method { get; }
        bool IsDisposed { get; }
        NameValueCollection Headers { get; set; }
        IPostData PostData { get; }
        void SetReferrer(string referrerUrl, ReferrerPolicy policy);
        string GetCharSet();
    }

    public interface ICookieVisitor : IDisposable
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ICookieManager
    {
        bool VisitAllCookies(ICookieVisitor visitor);
        Task<int> DeleteCookiesAsync(string url = null, string name = null);
    }

    public interface IBrowserProcessHandler : IDisposable
    {
        void OnContextInitialized();
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        CefReturnValue OnBeforeResourceLoad(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser);
        void OnAfterCreated(IWebBrowser browserControl, IBrowser browser);
        void OnBeforeClose(IWebBrowser browserControl, IBrowser browser);
    }

    public interface IFocusHandler
    {
        void OnGotFocus(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    /// <summary>
    /// Lacks OnContextReleased, which CefSharp's interface declares, so
    /// RenderProcessMessageHandler's method of that name implements nothing here.
    /// </summary>
    public interface IRenderProcessMessageHandler
    {
        void OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame);
        void OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node);
        void OnUncaughtException(IWebBrowser browserControl, IBrowser browser, IFrame frame, JavascriptException exception);
    }

    /// <summary>
    /// Declares only OnJSDialog. CefSharp's interface also declares the before-unload, reset-state
    /// and dialog-closed callbacks, so JsDialogHandler's other methods implement nothing here.
    /// </summary>
    public interface IJsDialogHandler
    {
        bool OnJSDialog(IWebBrowser browserControl, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage);
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public interface IDialogHandler
    {
        bool OnFileDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, CefFileDialogMode mode, CefFileDialogFlags flags, string title, string defaultFilePath, List<string> acceptFilters, int selectedAcceptFilter, IFileDialogCallback callback);
    }
}

namespace CefSharp.Enums
{
    public enum PaintElementType { View, Popup }
    [Flags] public enum DragOperationsMask : uint { None = 0, Copy = 1, Link = 2, Generic = 4, Private = 8, Move = 16, Delete = 32, Every = uint.MaxValue }

    public enum CursorType
    {
        Pointer, Cross, Hand, IBeam, Wait, Help, EastResize, NorthResize, NorthEastResize, NorthWestResize,
        SouthResize, SouthEastResize, SouthWestResize, WestResize, NorthSouthResize, EastWestResize,
        NorthEastSouthWestResize, NorthWestSouthEastResize, ColumnResize, RowResize, MiddlePanning,
        EastPanning, NorthPanning, NorthEastPanning, NorthWestPanning, SouthPanning, SouthEastPanning,
        SouthWestPanning, WestPanning, Move, VerticalText, Cell, ContextMenu, Alias, Progress, NoDrop, Copy,
        None, NotAllowed, ZoomIn, ZoomOut, Grab, Grabbing, Custom
    }
}

namespace CefSharp.Structs
{
    public struct Rect
    {
        public int X { get; }
        public int Y { get; }
        public int Width { get; }
        public int Height { get; }

        public Rect(int x, int y, int width, int height)
        {
            X = x; Y = y; Width = width; Height = height;
        }
    }

    public struct Range
    {
        public int From { get; set; }
        public int To { get; set; }
    }

    public struct ScreenInfo
    {
        public float DeviceScaleFactor { get; set; }
    }

    public struct CursorInfo { }
}
