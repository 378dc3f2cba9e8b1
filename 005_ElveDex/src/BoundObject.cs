/*
 * Hands calls made for one CalveVoWebBrowser on to Program. SendMessage passes its name and args
 * straight to AddCommand. SendBrowserMessage and DomReady pass the browser given to the
 * constructor to AddBrowserCommand.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;



using System.Drawing.Imaging;
using System.IO.Pipes;
using ProcessMessaging;
using System.Collections.Concurrent;
using CefSharp;




namespace ElveDex
{
    internal class BoundObject
    {
        public CalveVoWebBrowser MyBrowser { get; set; }
        public BoundObject(CalveVoWebBrowser browser)
        {
            MyBrowser = browser;
        }

        public void LogText(string input)
        {
        }

        public void SendBrowserMessage(string name, object[] args)
        {
            Program.AddBrowserCommand(name, MyBrowser, args);
        }

        public void SendMessage(string name, object[] args)
        {
            Program.AddCommand(name, args);
        }

        public void DomReady()
        {
             // The flag is set before the command is added, so it already reads true when
             // "dom_became_ready" goes out.
             MyBrowser.DomReady = true;
            Program.LogText("dom ready via bound object");
             // Args is an empty array here, not null.
             Program.AddBrowserCommand("dom_became_ready", MyBrowser, new object[0]);
        }

        public void SetElementInfo(object elmenentInfo)
        {
        }
    }

}
