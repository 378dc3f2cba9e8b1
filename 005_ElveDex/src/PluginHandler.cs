using CefSharp;

namespace ElveDex
{
    public class PluginHandler
    {

        private readonly CalveVoWebBrowser _browser = null;

        public PluginHandler(CalveVoWebBrowser browser)
        {
            _browser = browser;
        }

        private bool OnBeforePluginLoad(string mimeType, string url, string topOriginUrl, WebPluginInfo pluginInfo, ref PluginPolicy pluginPolicy)
        {
            bool result = false;
            if (!_browser.AllowFlash)
            {
                // Returns true only for a plugin whose name contains "flash" in any case. Disable
                // is set for every plugin while AllowFlash is false.
                result = pluginInfo.Name.ToLower().Contains("flash");
                pluginPolicy = PluginPolicy.Disable;
            }

            return result;
        }
    }
}
