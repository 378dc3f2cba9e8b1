using OpenQA.Selenium;

internal sealed class LocatorInputCommand : ScriptActionBase
{
	private ElementFinder _finder;
	private BrowserSession _session;

	public LocatorInputCommand(BrowserSession session, ElementFinder finder)
	{
		_finder = finder;
		_session = session;
	}

	protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
	{
		// The session check runs before the element is located, so an inactive session stops the
		// command before any page access.
		_session.EnsureActive();
		SeleniumElementWrapper element = new SeleniumElementWrapper(_finder, driver, locator);
		element.SelectOption(value);
		return null;
	}
}
