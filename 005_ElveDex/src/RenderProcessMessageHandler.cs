using CefSharp;

namespace ElveDex
{
    public class RenderProcessMessageHandler : IRenderProcessMessageHandler
    {

        void IRenderProcessMessageHandler.OnFocusedNodeChanged(IWebBrowser browserControl, IBrowser browser, IFrame frame, IDomNode node)
        {
            // A null node means focus left every element.
            var nodeInfo = node == null ? "lost focus" : node.ToString();
            Program.LogText("OnFocusedNodeChanged() - " + nodeInfo);
        }

        void IRenderProcessMessageHandler.OnContextCreated(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            // Each new script context gets a listener that calls boundObject.domReady() once the
            // DOM is parsed. It needs an object bound under that name.
            frame.ExecuteJavaScriptAsync("document.addEventListener('DOMContentLoaded', function(){ boundObject.domReady(); });", "about:blank", 1);
        }

        public void OnContextReleased(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
            
        }

        public void OnUncaughtException(IWebBrowser browserControl, IBrowser browser, IFrame frame, JavascriptException exception)
        {
            Program.LogText(exception.Message);
        }
    }
}
