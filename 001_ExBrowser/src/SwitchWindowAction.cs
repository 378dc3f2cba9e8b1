using System.Globalization;

internal sealed class SwitchWindowAction : ScriptActionBase
{
    private WindowSelector windowSelector;

    public SwitchWindowAction(WindowSelector windowSelector)
    {
        this.windowSelector = windowSelector;
    }

    protected override object ExecuteSeleniumCommand(OpenQA.Selenium.IWebDriver driver, string locator, string value)
    {
        string message = string.Format(CultureInfo.InvariantCulture, "The window/tab '{0}' did not appear in {1} seconds.", new object[] { locator, value });
        WindowReadyCondition condition = new WindowReadyCondition(driver, locator, windowSelector);
        // The value is a timeout parsed with invariant culture, so non-numeric text throws
        // FormatException. Empty text uses the overload without a timeout.
        if (!string.IsNullOrEmpty(value))
        {
            long timeout = long.Parse(value, CultureInfo.InvariantCulture);
            condition.Wait(message, timeout);
        }
        else
        {
            condition.Wait(message);
        }
        return null;
    }

    private sealed class WindowReadyCondition : Waiter
    {
        private readonly string windowName;
        private readonly WindowSelector windowSelector;
        private readonly OpenQA.Selenium.IWebDriver driver;

        public WindowReadyCondition(OpenQA.Selenium.IWebDriver driver, string windowName, WindowSelector windowSelector)
        {
            this.driver = driver;
            this.windowName = windowName;
            this.windowSelector = windowSelector;
        }

        public override bool Until()
        {
            try
            {
                // The literal string "null", not a null reference, selects the selector path.
                if (windowName == "null")
                {
                    windowSelector.SelectPopUp(driver);
                }
                else
                {
                    try
                    {
                        driver.SwitchTo().Window(windowName);
                    }
                    catch (OpenQA.Selenium.NoSuchWindowException)
                    {
                        return false;
                    }
                }
                // A window still on about:blank is treated as not ready.
                return driver.Url != "about:blank";
            }
            catch (global::Selenium.SeleniumException)
            {
            }
            return false;
        }
    }
};
