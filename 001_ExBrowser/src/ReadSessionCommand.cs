using OpenQA.Selenium;

/// <summary>
/// Ignores the driver, locator and value. The result comes only from the session given at
/// construction.
/// </summary>
internal sealed class ReadSessionCommand : ScriptActionBase
{
	private BrowserSession _session;

	public ReadSessionCommand(BrowserSession session)
	{
		_session = session;
	}

	protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
	{
		return _session.ReadValue();
	}
}
