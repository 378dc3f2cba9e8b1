/*
 * Opens a browser window by formatting a window.open call from the locator and value, handing it
 * to the wrapped ScriptMutationCommand as its single argument, and returning null.
 */
using System.Globalization;
using OpenQA.Selenium;
namespace ExBrowser
{
    internal sealed class FormattedScriptCommand : ScriptActionBase
    {
        private ScriptMutationCommand scriptCommand;
        public FormattedScriptCommand(ScriptMutationCommand scriptCommand)
        {
            this.scriptCommand = scriptCommand;
        }
        protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
        {
            // The locator fills window.open's URL argument and the value fills its window-name
            // argument.
            string[] arguments = new string[1]
            {
                string.Format(CultureInfo.InvariantCulture, "window.open('{0}', '{1}'); null;", new object[2]
            {
                    locator,
                    value
            })
            };
            this.scriptCommand.Execute(driver, arguments);
            return null;
        }
    }
}
