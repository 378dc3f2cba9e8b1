using System.Text;
using OpenQA.Selenium;

internal sealed class MutateScriptCommand : ScriptActionBase
{
	private IScriptMutator _mutator;

	public MutateScriptCommand(IScriptMutator mutator)
	{
		_mutator = mutator;
	}

	protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
	{
		StringBuilder script = new StringBuilder();
		// Only the locator feeds the script. The value argument is not used.
		_mutator.Mutate(locator, script);
		((IJavaScriptExecutor)driver).ExecuteScript(script.ToString(), new object[0]);
		return null;
	}
}
