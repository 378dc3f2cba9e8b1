/*
 * Asks the injected IScriptMutator to write a script for the locator into a StringBuilder and runs
 * that script with no arguments. It returns the result's ToString(), or an empty string when the
 * script returns null.
 */
using System.Text;
using Selenium.Internal.SeleniumEmulation;
using OpenQA.Selenium;
namespace ExBrowser
{
    internal sealed class ScriptMutationCommand : ScriptActionBase
    {
        private IScriptMutator mutator;
        public ScriptMutationCommand(IScriptMutator mutator)
        {
            this.mutator = mutator;
        }
        protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
        {
            StringBuilder stringBuilder = new StringBuilder();
            this.mutator.Mutate(locator, stringBuilder);
            object obj = ((IJavaScriptExecutor)driver).ExecuteScript(stringBuilder.ToString(), new object[0]);
            if (obj != null)
            {
                return obj.ToString();
            }
            return string.Empty;
        }
    }
}
