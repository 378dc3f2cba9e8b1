/*
 * Host command that moves one page element under another. Both elements are found by selector with
 * SelectorElementFinder on the calling thread's driver. A script, prefixed with the helper script
 * from PageTemplates, then appends the first element to the second. Nothing happens when the
 * thread has no registered browser, and failures in the script step are logged instead of being
 * raised.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;
using OpenQA.Selenium;
namespace ExBrowser
{
    internal sealed class MoveElementToParentCommand : IUBotCommand
    {
        /// <summary>
        /// Both parameters hold selector strings that are passed unchanged to
        /// SelectorElementFinder.
        /// </summary>
        private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();
        public MoveElementToParentCommand()
        {
            this.parameterDefinitions.Add(new UBotParameterDefinition("xpath", UBotType.String));
            this.parameterDefinitions.Add(new UBotParameterDefinition("parentXPath", UBotType.String));
        }
        public string Category
        {
            get
            {
                return "Data";
            }
        }
        public string CommandName
        {
            get
            {
                return "MoveItemToParentById";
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
            IWebDriver driver = DriverRegistry.GetDriver(ManagedThreadId);
            // These two lookups sit outside the try block, so anything they throw reaches the host
            // instead of ErrorLogger.
            IWebElement webElement = SelectorElementFinder.FindElement(driver, parameters["xpath"]);
            IWebElement iWebElement = SelectorElementFinder.FindElement(driver, parameters["parentXPath"]);
            try
            {
                string str = PageTemplates.GetHelperScript();
                // The script reads webElementToMove and webElementTargetParent instead of
                // arguments[0] and [1], so those names must be defined by the helper prefix or by
                // the page. An element without an id is given one from Date.now() so that
                // getElementById can fetch it again. A null target parent leaves the page
                // unchanged.
                string script = str + " var root = webElementToMove; if(root.id == null || root.id == '') { root.id = Date.now().toString(); } var newRoot = document.getElementById(root.id); var targetParent = webElementTargetParent; if(targetParent != null) { targetParent.appendChild(newRoot); }";
                ((IJavaScriptExecutor)driver).ExecuteScript(script, new object[]
            {
                webElement,
                iWebElement
            });
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ManagedThreadId, "Coud not move Element to Parent " + webElement + "." + Environment.NewLine + string.Empty + ex);
            }
        }
    }
}
