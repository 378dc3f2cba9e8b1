// Program.cs and the handlers name the browser UBotWebBrowser and its render handler UbotRenderHandler.
global using UBotWebBrowser = ElveDex.CalveVoWebBrowser;
global using UbotRenderHandler = ElveDex.CalvevoRenderHandler;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CefSharp;
using CefSharp.Structs;

namespace ElveDex
{
    /// <summary>
    /// The off-screen browser that the commands drive. It sets the program's handlers on the engine and
    /// binds BoundObject for page script as "boundObject", keeps the host's settings for its requests
    /// (allow-flags, headers, referrer, credentials), turns key and mouse commands into engine input, and
    /// keeps its last painted image for screenshots.
    /// </summary>
    public class CalveVoWebBrowser : ChromiumWebBrowser
    {
        private bool focus;
        private bool visible = true;
        private Point mousePosition;

        /// <summary>
        /// The false argument defers creation. Handlers and the bound object are set first and
        /// CreateBrowser runs last, so the engine has them from its first callback. The JS object
        /// must be registered before the browser is created.
        /// </summary>
        public CalveVoWebBrowser(string address, IBrowserSettings browserSettings) : base(address, browserSettings, false)
        {
            RenderHandler = new CalvevoRenderHandler(this);
            RequestHandler = new UbotRequestHandler(this);
            LifeSpanHandler = new LifespanHandler();
            FocusHandler = new FocusHandler(this);
            DownloadHandler = new CalvevoDownloadHandler(this);
            DialogHandler = new CalvevoFileDialogHandler(this);
            JsDialogHandler = new JsDialogHandler();
            RenderProcessMessageHandler = new RenderProcessMessageHandler();
            RegisterJsObject("boundObject", new BoundObject(this));
            FrameLoadEnd += OnFrameLoadEnd;
            CreateBrowser();
        }

        /// <summary>
        /// These credentials are static, so they are shared by every browser instance in the
        /// process.
        /// </summary>
        public static string ProxyUsername { get; set; }
        public static string ProxyPassword { get; set; }
        public static string WebsiteUsername { get; set; }
        public static string WebsitePassword { get; set; }

        public int WebViewNum { get; set; }
        public IRenderHandler RenderHandler { get; set; }
        public bool DomReady { get; set; }
        public bool AllowFlash { get; set; }
        public bool AllowCss { get; set; } = true;
        public bool AllowJavascript { get; set; } = true;
        public bool AllowImages { get; set; } = true;
        public string AllowPopups { get; set; } = "";
        public Dictionary<string, string> ReplacementHeaders { get; set; }
        public string Referrer { get; set; }
        public string FileResponse { get; set; } = "";
        /// <summary>
        /// Each Set releases one waiting thread and the event then resets itself.
        /// </summary>
        public AutoResetEvent FileResponseEvent { get; } = new AutoResetEvent(false);
        public IFileDialogCallback JsCallBack { get; set; }
        public Size OldSize { get; set; }
        public bool FindingImage { get; set; }
        public bool RenderPaused { get; set; }
        public bool IsTakingScreenShot { get; set; }

        private BitmapBuffer Painted
        {
            get { return ((CalvevoRenderHandler)RenderHandler).BitmapBuffer; }
        }

        public byte[] LastRender
        {
            // The copy is taken under the same lock UpdateBuffer holds, so a caller never gets a
            // half-written frame. The result is null before the first paint.
            get { lock (((CalvevoRenderHandler)RenderHandler).BitmapLock) return (byte[])Painted.Buffer?.Clone(); }
        }

        public Size LastRenderSize
        {
            get { return new Size(Painted.Width, Painted.Height); }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                // WasHidden takes the opposite sense, so it receives !value.
                this.GetBrowserHost().WasHidden(!value);
            }
        }

        public bool Focus
        {
            get { return focus; }
            set
            {
                // Assigning the current value sends nothing to the engine.
                if (focus == value)
                    return;
                focus = value;
                this.GetBrowserHost().SetFocus(value);
            }
        }

        public Point MousePosition
        {
            get { return mousePosition; }
            set
            {
                mousePosition = value;
                // Every assignment sends a move event, even when the point is unchanged.
                this.GetBrowserHost().SendMouseMoveEvent(value.X, value.Y, false, GetModifiers());
            }
        }

        public bool MouseLeftDown
        {
            get { return MouseState.LeftButton; }
            set
            {
                // MouseState is updated first, so GetModifiers already includes or clears the
                // left-button flag. The engine's mouse-up argument is the inverse of the new
                // value.
                MouseState.LeftButton = value;
                this.GetBrowserHost().SendMouseClickEvent(mousePosition.X, mousePosition.Y, MouseButtonType.Left, !value, 1, GetModifiers());
            }
        }

        public Task<JavascriptResponse> EvaluateJsWithResult(string script)
        {
            return this.EvaluateScriptAsync(script);
        }

        /// <summary>
        /// The result is the larger of the documentElement and body scroll sizes, with 0 when there
        /// is no body. For example, widths 1280 and 1300 give 1300. A failed script throws
        /// InvalidOperationException.
        /// </summary>
        public async Task<Size> GetBrowserFullSize()
        {
            var response = await this.EvaluateScriptAsync(
                "[Math.max(document.documentElement.scrollWidth, document.body ? document.body.scrollWidth : 0)," +
                " Math.max(document.documentElement.scrollHeight, document.body ? document.body.scrollHeight : 0)]");
            if (!response.Success)
                throw new InvalidOperationException(response.Message);
            // A two-element script array arrives as a List<object>. Convert.ToInt32 accepts either
            // integer or floating results.
            var size = (List<object>)response.Result;
            return new Size(Convert.ToInt32(size[0]), Convert.ToInt32(size[1]));
        }

        public void ResetBrowserHeight()
        {
            // An empty OldSize means no size was saved, so nothing is restored.
            if (!OldSize.IsEmpty)
                Size = OldSize;
        }

        public void KeyDown(int virtualKey)
        {
            // Keyboard is updated before the event is sent, because GetModifiers reads it when
            // building the event. KeyUp does the same, so its event no longer carries the released
            // key.
            Keyboard.SetKey(KeyOf(virtualKey), true);
            SendKey(KeyEventType.RawKeyDown, virtualKey);
        }

        public void KeyUp(int virtualKey)
        {
            Keyboard.SetKey(KeyOf(virtualKey), false);
            SendKey(KeyEventType.KeyUp, virtualKey);
        }

        public void KeyPress(int character)
        {
            // Char events take a character code, not a virtual key, and leave Keyboard unchanged.
            SendKey(KeyEventType.Char, character);
        }

        public CefEventFlags GetModifiers()
        {
            var flags = CefEventFlags.None;
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                flags |= CefEventFlags.ShiftDown;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                flags |= CefEventFlags.ControlDown;
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                flags |= CefEventFlags.AltDown;
            if (MouseState.LeftButton)
                flags |= CefEventFlags.LeftMouseButton;
            if (MouseState.MiddleButton)
                flags |= CefEventFlags.MiddleMouseButton;
            if (MouseState.RightButton)
                flags |= CefEventFlags.RightMouseButton;
            return flags;
        }

        /// <summary>
        /// The key of a Windows virtual-key code, for the modifiers, letters and digits (Mono's WindowsBase
        /// leaves KeyInterop unimplemented).
        /// </summary>
        private static Key KeyOf(int virtualKey)
        {
            switch (virtualKey)
            {
                // The generic Shift, Ctrl and Alt codes 0x10 to 0x12 map to the left-hand key.
                case 0x10: case 0xA0: return Key.LeftShift;
                case 0xA1: return Key.RightShift;
                case 0x11: case 0xA2: return Key.LeftCtrl;
                case 0xA3: return Key.RightCtrl;
                case 0x12: case 0xA4: return Key.LeftAlt;
                case 0xA5: return Key.RightAlt;
            }
            // This relies on Key.A to Key.Z and Key.D0 to Key.D9 being consecutive. For example,
            // 0x43 gives Key.A + 2, which is Key.C. Codes not listed here give Key.None.
            if (virtualKey >= 0x41 && virtualKey <= 0x5A)
                return Key.A + (virtualKey - 0x41);
            return virtualKey >= 0x30 && virtualKey <= 0x39 ? Key.D0 + (virtualKey - 0x30) : Key.None;
        }

        private void SendKey(KeyEventType type, int code)
        {
            this.GetBrowserHost().SendKeyEvent(new KeyEvent { Type = type, WindowsKeyCode = code, Modifiers = GetModifiers() });
        }

        protected override Rect GetViewRect()
        {
            // Falls back to the base view rect when there is no handler or the handler returns
            // null.
            return RenderHandler?.GetViewRect() ?? base.GetViewRect();
        }

        protected override ScreenInfo? GetScreenInfo()
        {
            return RenderHandler?.GetScreenInfo();
        }

        protected override void OnPaint(CefSharp.Enums.PaintElementType type, Rect dirtyRect, IntPtr buffer, int width, int height)
        {
            // The handler's copy is updated even during a screenshot, so LastRender holds the
            // capture's frames.
            RenderHandler?.OnPaint(type, dirtyRect, buffer, width, height);
            // The host gets no frames of the full-page capture, only its image.
            if (!IsTakingScreenShot)
                base.OnPaint(type, dirtyRect, buffer, width, height);
        }

        /// <summary>Each loaded page gets the host's persistent script (jQuery and the host's own).</summary>
        private void OnFrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (Program.PersistentJS != null)
                this.ExecuteScriptAsync(Program.PersistentJS);
        }

        public override void Dispose()
        {
            base.Dispose();
            RenderHandler?.Dispose();
        }
    }
}
