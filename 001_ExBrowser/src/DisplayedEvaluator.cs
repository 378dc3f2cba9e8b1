/// <summary>
/// Finds the locator's element with the injected finder and returns its Displayed flag as the
/// command result; value is ignored.
/// </summary>
sealed class DisplayedEvaluator : ScriptActionBase
{
	private ElementFinder finder;

	public DisplayedEvaluator(ElementFinder elementFinder)
		: base()
	{
		this.finder = elementFinder;
	}

	protected override object ExecuteSeleniumCommand(OpenQA.Selenium.IWebDriver driver, string locator, string value)
	{
		return this.finder.FindElement(driver, locator).Displayed;
	}
}
