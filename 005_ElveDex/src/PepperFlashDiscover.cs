using System;
using System.IO;

namespace ElveDex
{
    public static class PepperFlashDiscover
    {
        /// <summary>
        /// The Pepper Flash plug-in shipped beside the program (PepperFlash\pepflashplayer.dll), or null
        /// when it is not there.
        /// </summary>
        public static string GetDistributedPepperFlashDllPath()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PepperFlash", "pepflashplayer.dll");
            return File.Exists(path) ? path : null;
        }
    }
}
