/*
 * Collects the title of every open window by switching to each one in the driver's handle order,
 * then switches back to the starting window and returns the titles as a string array.
 */
using OpenQA.Selenium;

internal sealed class WindowTitlesCommand : ScriptActionBase
{
    public WindowTitlesCommand()
    {
    }

    protected override object ExecuteSeleniumCommand(IWebDriver driver, string value, string e)
    {
        string currentWindowHandle = driver.CurrentWindowHandle;
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        System.Collections.Generic.ICollection<string> windowHandles = driver.WindowHandles;
        foreach (string text in windowHandles)
        {
            driver.SwitchTo().Window(text);
            list.Add(driver.Title);
        }
        driver.SwitchTo().Window(currentWindowHandle);
        return list.ToArray();
    }
}
