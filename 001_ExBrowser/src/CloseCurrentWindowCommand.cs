/*
 * Host command that closes the window the calling thread's driver is currently on, then moves that
 * driver onto the last window handle still open. The driver is looked up by managed thread id, so
 * the command only acts on the browser registered for that thread and returns at once when there
 * is none. Failures while closing or switching are logged against the thread instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UBotPlugin;
using OpenQA.Selenium;
namespace ExBrowser
{
    internal sealed class CloseCurrentWindowCommand : IUBotCommand
    {
        /// <summary>
        /// Stays empty, because this command takes no parameters.
        /// </summary>
        private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();
        public CloseCurrentWindowCommand()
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
                return "CloseCurrentWindow";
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
            // Leaves any frame first, so the close and the switch start from the top-level
            // document.
            webDriver.SwitchTo().DefaultContent();
            try
            {
                webDriver.Close();
                // After Close the driver has no current window, so it must be switched to a live
                // handle, and Last picks the final one listed. If no windows remain, Last throws,
                // and that error is logged below.
                webDriver.SwitchTo().Window(Enumerable.Last<string>(webDriver.WindowHandles));
                // Blocks for 250 ms after the switch before control returns to the host.
                Thread.Sleep(TimeSpan.FromMilliseconds(250.0));
            }
            catch (Exception exception)
            {
                ErrorLogger.Log(ManagedThreadId, "Could not find window to close." + Environment.NewLine + string.Empty + exception);
            }
        }
    }
}
