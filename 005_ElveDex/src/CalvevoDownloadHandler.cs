using System;
using System.IO;
using CefSharp;

namespace ElveDex
{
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
            // Every download goes to a new random file in the temp folder. The suggested name is
            // only passed on to the host.
            string downloadPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    callback.Continue(downloadPath, false);
                }
            }

            // The host is told of the request even when the callback was already disposed and
            // Continue was skipped.
            Program.AddBrowserCommand("download_requested", _browser, downloadPath, downloadItem.Id.ToString() , downloadItem.SuggestedFileName);
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            OnDownloadUpdatedFired?.Invoke(this, downloadItem);
            // Only completion is forwarded. Progress updates only raise the event.
            if (downloadItem.IsComplete)
            {
                Program.AddBrowserCommand("download_completed", _browser, downloadItem.Id.ToString());
            }
        }


    }
}
