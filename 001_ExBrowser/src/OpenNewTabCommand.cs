/*
 * Chooses how to open a tab from the runtime type name of the calling thread's driver, then moves
 * the driver to the newest window handle. A single static lock serializes each open-and-switch
 * pair made by this command across threads and instances. Driver types matched by none of the
 * checks are left untouched, and errors in the open steps are swallowed without logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UBotPlugin;
using OpenQA.Selenium;
namespace ExBrowser
{
    /// <summary>
    /// Opens a new tab (by script in Chrome, by Ctrl+T in Firefox) and switches to the last window;
    /// the host lists it as SwitchToLastWindow.
    /// </summary>
    internal sealed class OpenNewTabCommand : IUBotCommand
    {
        /// <summary>
        /// Static and assigned in the static constructor, so every instance and thread shares this
        /// one lock.
        /// </summary>
        private static readonly object windowLock;
        private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();
        public OpenNewTabCommand()
        {
        }
        public string Category
        {
            get
            {
                return "Tab\\Window";
            }
        }
        public string CommandName
        {
            get
            {
                return "SwitchToLastWindow";
            }
        }
        public bool IsContainer
        {
            get
            {
                return false;
            }
        }
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            get
            {
                return this.parameterDefinitions;
            }
        }
        public UBotVersion UBotVersion
        {
            get
            {
                return UBotVersion.Standard;
            }
        }
        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            int ManagedThreadId = Thread.CurrentThread.ManagedThreadId;
            if (!ThreadRegistry.HasBrowser(ManagedThreadId))
            {
                return;
            }
            IWebDriver webDriver = DriverRegistry.GetDriver(ManagedThreadId);
            // Returns to the top-level document before the type checks, so the key press and the
            // switch start from there.
            webDriver.SwitchTo().DefaultContent();
            // A driver whose type name contains this text returns right after leaving frames,
            // without opening a tab.
            if (webDriver.GetType().ToString().Contains("UiPathWebDriver"))
            {
                return;
            }
            // Matching checks whether the full type name contains the text, not whether the driver
            // inherits from a type, so a subclass with a different name falls through.
            if (webDriver.GetType().ToString().Contains("ChromeDriver"))
            {
                try
                {
                        lock (OpenNewTabCommand.windowLock)
                        {
                            ((IJavaScriptExecutor) webDriver).ExecuteScript("window.open();", new object[0]);
                            // window.open() adds a blank window, and the last handle in the list
                            // is taken to be the new one.
                            webDriver.SwitchTo().Window(Enumerable.Last<string>(webDriver.WindowHandles));
                        }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                if (webDriver.GetType().ToString().Contains("FirefoxDriver"))
                {
                    lock (OpenNewTabCommand.windowLock)
                    {
                        try
                        {
                            webDriver.FindElement(By.XPath("//*")).SendKeys(Keys.Control + "T");
                            Thread.Sleep(TimeSpan.FromMilliseconds(500.0));
                            webDriver.SwitchTo().Window(Enumerable.Last<string>(webDriver.WindowHandles));
                            return;
                        }
                        catch (Exception)
                        {
                            // Retries once after moving to the last window and its top-level
                            // document, this time sending the keys to the /html element.
                            try
                            {
                                webDriver.SwitchTo().Window(Enumerable.Last<string>(webDriver.WindowHandles));
                                webDriver.SwitchTo().DefaultContent();
                                webDriver.FindElement(By.XPath("/html")).SendKeys(Keys.Control + "T");
                                Thread.Sleep(TimeSpan.FromMilliseconds(500.0));
                                webDriver.SwitchTo().Window(Enumerable.Last<string>(webDriver.WindowHandles));
                            }
                            catch (Exception)
                            {
                                // A second failure ends the command silently.
                                return;
                            }
                            return;
                        }
                    }
                }
            }
        }
        static OpenNewTabCommand()
        {
            OpenNewTabCommand.windowLock = new object();
        }
    }
}
