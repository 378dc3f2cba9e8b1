// Stand-in for Selenium WebDriver's internal way of sending a raw driver command (RemoteWebDriver's
// Execute is protected in Selenium.WebDriver 3.141.0); 001_ExBrowser's RemoteMouse and
// NavigationWrapper call it as if it were open. This hands the command to that method.
using System.Collections.Generic;
using System.Reflection;
using OpenQA.Selenium.Remote;

internal static class DriverCommandExtensions
{
    private static readonly MethodInfo ExecuteMethod = typeof(RemoteWebDriver).GetMethod(
        "Execute", BindingFlags.Instance | BindingFlags.NonPublic, null,
        new[] { typeof(string), typeof(Dictionary<string, object>) }, null);

    public static Response Execute(this RemoteWebDriver driver, string driverCommandToExecute, Dictionary<string, object> parameters)
    {
        try
        {
            return (Response)ExecuteMethod.Invoke(driver, new object[] { driverCommandToExecute, parameters });
        }
        catch (TargetInvocationException exception)
        {
            throw exception.InnerException;
        }
    }
}
