using OpenQA.Selenium;

internal sealed class DragAndDropCommand : ScriptActionBase
{
	private ElementFinder _finder;

	public DragAndDropCommand(ElementFinder finder)
	{
		_finder = finder;
	}

	protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
	{
		// Both elements are looked up before any action is built, so a missing target fails
		// without moving the mouse.
		IWebElement source = _finder.FindElement(driver, locator);
		IWebElement target = _finder.FindElement(driver, value);
		OpenQA.Selenium.Interactions.Actions actions = new OpenQA.Selenium.Interactions.Actions(driver);
		actions.DragAndDrop(source, target).Perform();
		return null;
	}
}
