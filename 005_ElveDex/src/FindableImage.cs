using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ElveDex
{
    public class FindableImage
    {
        public int width;
        public int height;
        public Emgu.CV.Mat target;
        IntPtr unmanagedPointer;


        /// <summary>
        /// d must hold w × h × 4 bytes. The Mat reads this unmanaged copy in place, so it is
        /// invalid once Dispose frees it.
        /// </summary>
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
}
