using System;
using System.Collections.Generic;
using System.Drawing;
using CefSharp;
using CefSharp.Enums;
using CefSharp.Structs;

namespace ElveDex
{
    /// <summary>
    /// Keeps the view and popup images in two BitmapBuffers that share one lock, and forwards
    /// cursor and popup changes to the host as browser commands.
    /// </summary>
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
        /// <summary>
        /// Both buffers share this one lock, so a thread holding it sees neither the view image nor
        /// the popup image change.
        /// </summary>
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
            // After Dispose, browser is null, so GetViewRect and the methods that pass browser to
            // commands must not run.
            browser = null;
        }

        public virtual ScreenInfo? GetScreenInfo()
        {
            // A scale factor of 1 makes painted pixels equal view pixels, so paint width and
            // height match the view rect.
            return new ScreenInfo { DeviceScaleFactor = 1.0f };
        }

        public virtual Rect? GetViewRect()
        {
            // The view follows the browser's Size, so assigning Size, as ResetBrowserHeight does,
            // changes the size of the painted frames.
            Size size = browser.Size;
            return new Rect(0, 0, size.Width, size.Height);
        }

        public virtual bool GetScreenPoint(int viewX, int viewY, out int screenX, out int screenY)
        {
            // Returning false tells the engine no screen mapping is given. The outputs are set
            // only because out parameters must be assigned.
            screenX = viewX;
            screenY = viewY;
            return false;
        }

        public virtual void OnPaint(PaintElementType type, Rect dirtyRect, IntPtr buffer, int width, int height)
        {
            // Popup paints go to their own buffer, so they never overwrite the main image.
            var targetBuffer = type == PaintElementType.Popup ? PopupBuffer : BitmapBuffer;
            targetBuffer.UpdateBuffer(width, height, buffer, dirtyRect);
        }

        public virtual void OnCursorChange(IntPtr cursor, CursorType type, CursorInfo customCursorInfo)
        {
            // The table is rebuilt on every cursor change. A cursor type it does not list sends no
            // command.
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
            // Returning false declines the drag, so the engine cancels it.
            return false;
        }

        public virtual void UpdateDragCursor(DragOperationsMask operation)
        {
        }

        public virtual void OnPopupShow(bool show)
        {
            PopupOpen = show;
            // Only closing is reported to the host. Opening only sets PopupOpen.
            if (!show)
                Program.AddBrowserCommand("popup_closed", browser);
        }

        public virtual void OnPopupSize(Rect rect)
        {
            // The rect is in view coordinates, so X and Y place the popup image over the main
            // image.
            popupPosition.X = rect.X;
            popupPosition.Y = rect.Y;
            popupSize.Width = rect.Width;
            popupSize.Height = rect.Height;
        }

        public virtual void OnImeCompositionRangeChanged(CefSharp.Structs.Range selectedRange, Rect[] characterBounds)
        {

        }
    }
}
