using System;
using CefSharp;
using CefSharp.Enums;
using CefSharp.Structs;

namespace ElveDex
{
    /// <summary>
    /// Contract for rendering an off-screen browser. A null from GetScreenInfo or GetViewRect means
    /// the value is not available. In OnPaint, each pixel is 4 bytes, so a 800x600 buffer holds
    /// 1,920,000 bytes. Pixel (x=10, y=2) starts at byte (2*800+10)*4 = 6440. Its blue, green, red
    /// and alpha values follow at 6440 to 6443. Only the rectangles in dirtyRect need repainting,
    /// and type tells whether the bits belong to the view or the popup.
    /// </summary>
    public interface IRenderHandler : IDisposable
    {
        /// <summary>
        /// Return the current screen information.
        /// </summary>
        /// <returns>The screen information, or null if it is not available.</returns>
        ScreenInfo? GetScreenInfo();

        /// <summary>
        /// Return the view rectangle.
        /// </summary>
        /// <returns>The view rectangle, or null if it is not available.</returns>
        Rect? GetViewRect();

        /// <summary>
        /// Translate a view coordinate into a screen coordinate.
        /// </summary>
        /// <param name="viewX">X coordinate of the browser view.</param>
        /// <param name="viewY">Y coordinate of the browser view.</param>
        /// <param name="screenX">Out parameter containing the screen X coordinate.</param>
        /// <param name="screenY">Out parameter containing the screen Y coordinate.</param>
        /// <returns>true/false.</returns>
        bool GetScreenPoint(int viewX, int viewY, out int screenX, out int screenY);

        /// <summary>
        /// Called when an element has been rendered.
        /// </summary>
        /// <param name="type">indicates whether the element is the view or the popup widget.</param>
        /// <param name="dirtyRect">contains the set of rectangles in DIP screen coordinates that need to be repainted. </param>
        /// <param name="buffer">The bits are in BGRA format (bits[(y * width + x) * 4 + 0] = blue, bits[(y * width + x) * 4 + 1] = green, bits[(y * width + x) * 4 + 2] = red, bits[(y * width + x) * 4 + 3] = alpha). The size of the buffer will be (width*height*4).</param>
        /// <param name="width">The width of texture in pixels.</param>
        /// <param name="height"> The height of texture in pixels.</param>
        void OnPaint(PaintElementType type, Rect dirtyRect, IntPtr buffer, int width, int height);

        /// <summary>
        /// Called when the cursor changes.
        /// </summary>
        /// <param name="cursor">handle of the cursor.</param>
        /// <param name="type">the type of cursor.</param>
        /// <param name="customCursorInfo">contains custom cursor information.</param>
        void OnCursorChange(IntPtr cursor, CursorType type, CursorInfo customCursorInfo);

        /// <summary>
        /// Called when the user starts dragging content.
        /// </summary>
        /// <param name="dragData">contains the drag event data.</param>
        /// <param name="mask">represents the type of drag operation.</param>
        /// <param name="x">The mouse x coordinate.</param>
        /// <param name="y">the mouse y coordinate.</param>
        /// <returns>true/false.</returns>
        bool StartDragging(IDragData dragData, DragOperationsMask mask, int x, int y);

        /// <summary>
        /// Update the Drag and Drop cursor.
        /// </summary>
        /// <param name="operation">The drag operation.</param>
        void UpdateDragCursor(DragOperationsMask operation);

        /// <summary>
        /// Called when the browser's popup window should be shown or hidden.
        /// </summary>
        /// <param name="show">whether it is shown or hidden.</param>
        void OnPopupShow(bool show);

        /// <summary>
        /// Called when the browser's popup window has changed size.
        /// </summary>
        /// <param name="rect">The new rect.</param>
        void OnPopupSize(Rect rect);

        /// <summary>
        /// Called when the IME composition range has changed.
        /// </summary>
        /// <param name="selectedRange">Marked text range.</param>
        /// <param name="characterBounds">Bounds of each character.</param>
        void OnImeCompositionRangeChanged(Range selectedRange, Rect[] characterBounds);
    }
}
