/*
 * Takes a screenshot of the current page and returns it as a Base64 string. If the driver does not
 * implement ITakesScreenshot, it returns an empty string instead.
 */
using OpenQA.Selenium;
namespace ExBrowser
{
    internal sealed class Base64ScreenshotCommand : ScriptActionBase
    {
        public Base64ScreenshotCommand()
        {
        }
        protected override object ExecuteSeleniumCommand(IWebDriver driver, string locator, string value)
        {
            string result = string.Empty;
            ITakesScreenshot webDriver = driver as ITakesScreenshot;
            if (webDriver != null)
            {
                result = webDriver.GetScreenshot().AsBase64EncodedString;
            }
            return result;
        }
    }
}
