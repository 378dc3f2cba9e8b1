// Stand-in for Emgu.CV (OpenCV's .NET wrapper), which no registry serves here: only the matrix header
// that ElveDex's FindableImage builds over its own pixel buffer, and the depth enum it names.
using System;
using System.Drawing;

namespace Emgu.CV
{
    public class Mat
    {
        public Mat(Size size, CvEnum.DepthType type, int channels, IntPtr data, int step)
        {
            Size = size;
            Depth = type;
            NumberOfChannels = channels;
            DataPointer = data;
            Step = step;
        }

        public Size Size { get; }
        public CvEnum.DepthType Depth { get; }
        public int NumberOfChannels { get; }
        public IntPtr DataPointer { get; }
        public int Step { get; }
    }
}

namespace Emgu.CV.CvEnum
{
    public enum DepthType
    {
        Cv8U = 0
    }
}
