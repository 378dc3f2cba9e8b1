using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UBotPlugin;
using OpenQA.Selenium;
namespace ExBrowser
{
    internal sealed class SwitchToLastWindowCommand2 : IUBotCommand
    {
        private static readonly object windowLock;
        private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();
        public SwitchToLastWindowCommand2()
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
            webDriver.SwitchTo().DefaultContent();
            if (webDriver.GetType().ToString().Contains("UiPathWebDriver"))
            {
                return;
            }
            if (webDriver.GetType().ToString().Contains("ChromeDriver"))
            {
                try
                {
                        lock (SwitchToLastWindowCommand2.windowLock)
                        {
                            ((IJavaScriptExecutor) webDriver).ExecuteScript("window.open();", new object[0]);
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
                    lock (SwitchToLastWindowCommand2.windowLock)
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
                                return;
                            }
                            return;
                        }
                    }
                }
            }
        }
        static SwitchToLastWindowCommand2()
        {
            SwitchToLastWindowCommand2.windowLock = new object();
        }
    }
}
