/*
 * Host command that picks an option in a select element by its visible text, using the calling
 * thread's driver. The element is found by SelectorElementFinder from the xpath parameter. The
 * command does nothing when no browser is registered for the thread, and it logs any failure
 * raised while selecting.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium;
namespace ExBrowser
{
    internal sealed class SelectListItemCommand : IUBotCommand
    {
        private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();
        public SelectListItemCommand()
        {
            this.parameterDefinitions.Add(new UBotParameterDefinition("xpath", UBotType.String));
            this.parameterDefinitions.Add(new UBotParameterDefinition("selection", UBotType.String));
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
                return "SelectListItem";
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
            // This lookup is outside the try block, so anything it throws goes to the host instead
            // of being logged here.
            IWebElement element = SelectorElementFinder.FindElement(DriverRegistry.GetDriver(ManagedThreadId), parameters["xpath"]);
            try
            {
                // SelectElement throws when the element is not a select tag, and that exception is
                // logged below.
                SelectElement selectElement = new SelectElement(element);
                // Passing false asks for an exact text match, not a partial one. When no option
                // has that text, Selenium throws NoSuchElementException, which is also logged.
                selectElement.SelectByText(parameters["selection"], false);
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ManagedThreadId, "Could not select value in list (via attributes) for element " + element + "." + Environment.NewLine + string.Empty + ex);
            }
        }
    }
}
