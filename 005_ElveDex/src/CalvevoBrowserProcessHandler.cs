using CefSharp;

namespace ElveDex
{
    /// <summary>
    /// Browser-process handler given to Cef.Initialize. The program sets all of its engine settings before
    /// that call, so nothing is left to do when the context is ready.
    /// </summary>
    class CalvevoBrowserProcessHandler : IBrowserProcessHandler
    {
        public void OnContextInitialized()
        {
        }

        public void Dispose()
        {
        }
    }
}
