using CefSharp;
using ProcessMessaging;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ElveDex
{
    public class Program
    {
        static bool _isDisposing = false;
        public static bool ByPassWebView { get; set; }
        public static bool IsDisposing
        {
            get
            {
                return _isDisposing;
            }
        }
        public static string PepperFlashPath { get; private set; }




        static object _mutex = new object();
        static object _mutexLogging = new object();
        public static bool LOGGING_ENABLED = true;
        public static List<UBotWebBrowser> browsers = new List<UBotWebBrowser>();
        public static Stopwatch _watch = null;
        /// <summary>
        /// Milliseconds (50 minutes) without an incoming message before the reader, processor and
        /// sender loops stop and call CleanUp.
        /// </summary>
        internal static readonly int WatchTimeout = 3000000;
        static internal SyncCommandList inCommands = new SyncCommandList();
        static public SyncCommandList outCommands = new SyncCommandList();
        public static string PersistentJS = null;

        private static string _UScriptDebug = Properties.Resources.UScriptDebug;
		static MessageBot messageBot = new MessageBot();

		public static int Main(string[] args)
        {
            try
            {
                // These handlers are attached before the worker threads start, so exceptions on
                // any thread reach the log.
                Application.ThreadException += Application_ThreadException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                ByPassWebView = false;



                PepperFlashPath = null;

                PepperFlashPath = PepperFlashDiscover.GetDistributedPepperFlashDllPath();

                CommandProcessor.OnEvaluateJs += executeJs;


                _watch = Stopwatch.StartNew();
                Thread commandReader = new Thread(MessageReader);
                commandReader.Start();
                Thread commandProcessor = new Thread(MessageProcessor);
                // Commands and the browsers they create run on this thread, which is STA because
                // Windows Forms components need a single-threaded apartment.
                commandProcessor.SetApartmentState(ApartmentState.STA);
                commandProcessor.Start();
                Thread commandWriter = new Thread(MessageSender);
                commandWriter.Start();
                commandReader.Join();
                commandProcessor.Join(); 
                commandWriter.Join();
            }
            catch (Exception e)
            {
                LogError(e, false);
            }

            return 0;
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            LogError(e.Exception, false);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            LogError(ex , false);
        }

        public static void LogError(Exception e , bool throwUp = false)
        {
            // log exceptions to the log text file

            LogText("ERROR1: " + e.Message);
            LogText("STACK: " + e.StackTrace);
            LogText(e.ToString());
            if (e.InnerException != null)
            {

                LogText("INNER ERROR: " + e.InnerException.Message);
            }

            if (throwUp)
                throw e;
          
        }

        public static void LogText(string text)
        {

            if (!LOGGING_ENABLED)
                return;
                StringBuilder sb = new StringBuilder();
                sb.Append("[" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff") + "]" + text + Environment.NewLine);
                // A failed write is ignored so logging never throws into the caller.
                try
                {
                    File.AppendAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "UBot Studio", "cef_browser_log.txt"), sb.ToString());
                }
                catch (Exception)
                {

                }
                sb.Clear();
        }

        private static void MessageReader()
        {
            try
            {
                Command cmd = null;
                using (Stream stream = Console.OpenStandardInput())
                {
                    while (_watch.ElapsedMilliseconds < WatchTimeout)
                    {
                        // Each frame is a 4-byte fixed-length prefix followed by the protobuf
                        // body; null here means the input stream has ended.
                        cmd = Serializer.DeserializeWithLengthPrefix<Command>(stream, PrefixStyle.Fixed32);
						messageBot.TrackMessage (cmd);
                        // At end of input the reader returns without calling CleanUp, so shutdown
                        // then waits on the other loops' timeout.
                        if (cmd == null)
                        {
                            return;
                        }
                        // Keepalive messages only restart the watchdog below and never reach the
                        // processor.
                        if (cmd.Name != "keepalive")
                        {
                            inCommands.Write(cmd);
                        }
                        // Any incoming message, including keepalive, resets the 50-minute timeout
                        // that all three loops share.
                        RestartStopwatch();
                   }
                    Thread.Sleep(1);
                }
                CleanUp();
            }
            catch (Exception e)
            {
                LogError(e);
                
            }

        }

        internal static void RestartStopwatch()
        {
            _watch = Stopwatch.StartNew();
        }

        private static void MessageProcessor()
        {

            try
            {
                while (_watch.ElapsedMilliseconds < WatchTimeout)
                {
                    while (inCommands.HasCommand())
                    {
                        Command cmd = null;
                        try
                        {
                            cmd = inCommands.Read();


                            UBotWebBrowser browser = null;
                            string str;
                            // For most commands the first parameter is the browser index written
                            // by NewBrowserCommand; "start" and "set_log_level" do not carry one.
                            if ( cmd.Name != "start" && cmd.Name != "set_log_level" && cmd.Parameters.Count > 0)
                            {
                                try
                                {
                                    // A non-numeric value, an index out of range or a removed slot
                                    // leaves browser null, and the command is still processed with
                                    // a null browser.
                                    int param0 = Convert.ToInt32(cmd.Parameters[0]);
                                    browser = browsers[param0];
                                }
                                catch (Exception)
                                {
                                }
                            }

                            str = " ";
                            for (int i = 0; i < cmd.Parameters.Count; i++)
                            {
                                str = str + " " + cmd.Parameters[i];
                            }
                            if ( cmd.Name != "mouse_move" && cmd.Name != "start" && cmd.Name != "execute_javascript")
                                LogText("Processing Command: " + cmd.Name + str);
                            CommandProcessor.ProcessCommand(cmd, browser);
                        }
                        catch (Exception e)
                        {
                            LogError(e);
                        }
                    }
                    Thread.Sleep(1);
                }
                CleanUp();
            }
            catch (Exception e)
            {
                LogError(e);
            }

        }
        
        private static void MessageSender()
        {

            try
            {
                using (Stream stream = Console.OpenStandardOutput())
                {
                    while (_watch.ElapsedMilliseconds < WatchTimeout)
                    {
                        while (outCommands.HasCommand())
                        {
                            try
                            {
                                Command cmd = outCommands.Read();
                                // The sender uses the same Fixed32 length-prefix framing the
                                // reader expects; the flush pushes each frame out immediately
                                // instead of leaving it in the buffer.
                                Serializer.SerializeWithLengthPrefix(stream, cmd, PrefixStyle.Fixed32);
                                stream.Flush();

                                string str = "";
                                foreach (string s in cmd.Parameters)
                                    str = str + " " + s;
                            }
                            catch (Exception e)
                            {
                                LogError(e);
                            }
                        }
                        Thread.Sleep(1);
                    }
                }
                CleanUp();
            }
            catch (Exception e)
            {
                LogError(e);
            }

        }

        public static void AddCommand(string name, params object[] args)
        {
            Command cmd = new Command(name);
            
            // Null arguments are dropped rather than sent as empty strings, so later parameters
            // move up one position.
            foreach (object o in args)
            {
                if (o != null)
                    cmd.Parameters.Add(o.ToString());
            }
            outCommands.Write(cmd);
        }

        public static void AddBrowserCommand(string name, UBotWebBrowser browser, params object[] args)
        {
            Command cmd = NewBrowserCommand(browser, name);
            if (args != null)
            {
                foreach (object o in args)
                {
                    if (o != null)
                        cmd.Parameters.Add(o.ToString());
                }
            }
            outCommands.Write(cmd);
        }

        public static void AddBrowserDataCommand(string name, UBotWebBrowser browser , byte[] data, params object[] args)
        {
            Command cmd = NewBrowserCommand(browser, name);
            cmd.Data = data;
            foreach (object o in args)
                cmd.Parameters.Add(o.ToString());
            outCommands.Write(cmd);
        }

        public static UBotWebBrowser CreateNewBrowser()
        {
            // The lock keeps the Add and the Count read together, so two creations cannot get the
            // same number.
            lock (_mutex)
            {
                try
                {
                    UBotWebBrowser newBrowser = new UBotWebBrowser("", null);
                    browsers.Add(newBrowser);
                    // The number is the list index; it stays valid because removed browsers leave
                    // a null slot instead of shrinking the list.
                    newBrowser.WebViewNum = browsers.Count - 1;
                    newBrowser.Paint += Browser_Paint;
                    outCommands.Write(NewBrowserCommand(newBrowser, "ready"));

                    return newBrowser;
                    
                }
                catch ( Exception e)
                {
                    LogError(e);
                    throw e;
                }
            }
        }

       
       
        
        private static void Browser_Paint(object sender, OnPaintEventArgs e)
        {
            UBotWebBrowser wb = (UBotWebBrowser)sender;
            Program.SendViewChanged(wb, e);
        }

        private static JavascriptResponse executeJs(UBotWebBrowser browser , string script)
        {
            // Blocks the calling thread until the script result is available.
            Task<JavascriptResponse> t = browser.EvaluateJsWithResult(script);
            t.Wait();
            return t.Result;
        }


        /// <summary>
        /// Removes a specific browser from the global collection, leaving its place empty so the later browsers
        /// keep their numbers, and calls the dispose method.
        /// </summary>
        /// <param name="offset">the offset address of the browser stored in the global Browsers collection</param>
        public static void RemoveBrowser(int offset)
        {
            try
            {
                
                UBotWebBrowser toRemove = browsers[offset];
               browsers[offset] = null;
               toRemove.Dispose();
               toRemove = null;
            }
            catch (Exception e)
            {
                LogError(e);
            }
        }
        
        public static Command NewBrowserCommand(UBotWebBrowser b, string name=null)
        {
            Command cmd = new Command();
            if (name != null)
            {
                cmd.Name = name;
            }
            // Parameter 0 is always the browser number, which MessageProcessor parses back into an
            // index into browsers.
            cmd.Parameters.Add("" + b.WebViewNum);
            return cmd;
        }

        public static void SendViewChanged(UBotWebBrowser browser,OnPaintEventArgs paintEventArgs)
        {
            try
            {
                // While rendering is paused, frames are dropped rather than queued.
                if (paintEventArgs == null || browser.RenderPaused)
                {
                    return;
                }

                UbotRenderHandler rh = browser.RenderHandler as UbotRenderHandler;
                int fullWidth = paintEventArgs.Width;
                int fullHeight = paintEventArgs.Height;

                int width = fullWidth;
                int height = fullHeight;
                int posX = 0;
                int posY = 0;
                // For a popup only its rectangle is reported, but the whole frame buffer is still
                // copied and sent.
                if (paintEventArgs.IsPopup)
                {
                    posX = rh.PopupPosition.X;
                    posY = rh.PopupPosition.Y;
                    width = rh.PopupSize.Width;
                    height = rh.PopupSize.Height;
                }

                // For example, an 800x600 frame gives a stride of 3200 bytes and a buffer of
                // 1,920,000 bytes.
                int stride = fullWidth * 4; //bgra is 4 bytes per pixel

                byte[] bgraData = new byte[stride * fullHeight];

                Marshal.Copy(paintEventArgs.BufferHandle, bgraData, 0, stride * fullHeight);


                // The receiver reads parameters in this order: browser number, full width, full
                // height, x, y, width, height, popup flag.
                AddBrowserDataCommand("view_changed", browser, bgraData, fullWidth, fullHeight, posX, posY, width, height, paintEventArgs.IsPopup);
            }
            catch (Exception e)
            {
                LogError(e);
                
            }



        }

        public static void WriteInCommand(UBotWebBrowser browser,List<string> args)
        {
            if (args == null)
                args = new List<string>();

            // The browser number goes first so the injected command has the same layout as
            // commands read from input; the caller's list is modified in place.
            args.Insert(0, browser.WebViewNum.ToString());
            // Queued on inCommands so it is handled on the processor thread like any received
            // command.
            inCommands.Write(new Command("file_chooser", args.ToArray()));
        }

        private static bool IsDetached()
        {
            return true;
        }



        private static bool IsProcessRunning(string p)
        {
            Process[] pname = Process.GetProcessesByName(p);
            if (pname.Length == 0)
                return false;
            else
                return true;
        }

        public static void CleanUp()
        {
            // All three loops can call this; the lock lets only one run it, and Kill ends the
            // process before another can start.
            lock (_mutex)
            {
                // Set before disposal so code that checks IsDisposing can stop using browsers.
                _isDisposing = true;
				messageBot.Save ();
                try
                {
                    foreach (ChromiumWebBrowser browser in browsers)
                    {
                        // Slots emptied by RemoveBrowser are null and are skipped.
                        browser?.Dispose();
                    }
                    // CEF is shut down only after every browser has been disposed.
                    Cef.Shutdown();
                    Process.GetCurrentProcess().Kill();
                }
                catch (Exception e)
                {
                    LogError(e);
                }
            }
        }

    }
}
