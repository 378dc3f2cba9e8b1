using OpenQA.Selenium;

internal sealed class RemoteOptions : IOptions
{
	private OpenQA.Selenium.Remote.RemoteWebDriver _driver;

	public RemoteOptions(OpenQA.Selenium.Remote.RemoteWebDriver driver)
	{
		_driver = driver;
	}

	/// <summary>
	/// Each access returns a new wrapper over the same driver. No state is kept between calls.
	/// </summary>
	public ICookieJar Cookies {
		get {
			return new RemoteCookieJar(_driver);
		}
	}

	public IWindow Window {
		get {
			return new RemoteWindow(_driver);
		}
	}

	public ILogs Logs {
		get {
			return new OpenQA.Selenium.Remote.RemoteLogs(_driver);
		}
	}

	public ITimeouts Timeouts()
	{
		return new RemoteTimeouts(_driver);
	}
}
