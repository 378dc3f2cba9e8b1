/*
 * Host command that writes a value onto a page element, found by selector on the calling thread's
 * driver. A value of "true" or "false" in any letter case is assigned as a JavaScript boolean
 * property. Any other value is set as a string attribute with setAttribute. Nothing runs without a
 * registered browser, and script failures are logged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;
using OpenQA.Selenium;
namespace ExBrowser
{
    internal sealed class SetHtmlAttributeCommand : IUBotCommand
    {
        private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();
        public SetHtmlAttributeCommand()
        {
            this.parameterDefinitions.Add(new UBotParameterDefinition("xpath", UBotType.String));
            this.parameterDefinitions.Add(new UBotParameterDefinition("value", UBotType.String));
            // Parameters are registered in the order xpath, value, attribute, and Execute reads
            // each one by name.
            this.parameterDefinitions.Add(new UBotParameterDefinition("attribute", UBotType.String));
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
                return "SetHTMLAttribute";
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
            // This lookup is outside the try block, so anything it throws reaches the host
            // unlogged.
            IWebElement iWebElement = SelectorElementFinder.FindElement(driver, parameters["xpath"]);
            string value = parameters["value"];
            string attribute = parameters["attribute"];
            try
            {
                // Boolean strings go through property assignment because setAttribute stores text,
                // and for attributes such as checked or disabled any value present, even "false",
                // switches them on. A null value makes ToLower throw inside the try, and that is
                // logged.
                if (value.ToLower() == "false" || value.ToLower() == "true")
                {
                    // arguments[1] names the property, so the attribute "checked" with the value
                    // "False" runs element["checked"] = false.
                    string script = "arguments[0][arguments[1]] = arguments[2];";
                    ((IJavaScriptExecutor)driver).ExecuteScript(script, new object[]
                {
                    iWebElement,
                    attribute,
                    value.ToLower() == "true"
                });
                }
                else
                {
                    ((IJavaScriptExecutor)driver).ExecuteScript("arguments[0].setAttribute(arguments[1], arguments[2]);", new object[]
                {
                    iWebElement,
                    attribute,
                    value
                });
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Log(ManagedThreadId, "Could not set Attribute of " + iWebElement + "." + Environment.NewLine + string.Empty + ex);
            }
        }
    }
}
