using System;
using System.Runtime.InteropServices;
using CefSharp.Structs;

namespace ElveDex
{
    /// <summary>
    /// A copy of the BGRA pixels that the browser paints (4 bytes a pixel, rows of Width pixels), guarded
    /// by the render handler's lock. A paint of the same size copies only its dirty rectangle.
    /// </summary>
    public class BitmapBuffer
    {
        private readonly object bitmapLock;

        public BitmapBuffer(object bitmapLock)
        {
            this.bitmapLock = bitmapLock;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public byte[] Buffer { get; private set; }

        public void UpdateBuffer(int width, int height, IntPtr buffer, Rect dirtyRect)
        {
            lock (bitmapLock)
            {
                if (Buffer == null || width != Width || height != Height)
                {
                    Width = width;
                    Height = height;
                    Buffer = new byte[width * height * 4];
                    dirtyRect = new Rect(0, 0, width, height);
                }
                for (int y = dirtyRect.Y; y < dirtyRect.Y + dirtyRect.Height; y++)
                {
                    int offset = (y * width + dirtyRect.X) * 4;
                    Marshal.Copy(buffer + offset, Buffer, offset, dirtyRect.Width * 4);
                }
            }
        }
    }
}
