/*
 * Runs one fixed JavaScript snippet, resolved from resource strings, in the driver's page and
 * returns null; locator and value are ignored.
 */
using Selenium.Internal.SeleniumEmulation;

sealed class ScriptLibraryInjector : ScriptActionBase
{
	public ScriptLibraryInjector()
		: base()
	{
	}

	protected override object ExecuteSeleniumCommand(OpenQA.Selenium.IWebDriver driver, string locator, string value)
	{
		JavaScriptLibrary.ExecuteScript(driver, ResourceStringLoader.ResolveString(2017503441), new object[0]);
		return null;
	}
}
