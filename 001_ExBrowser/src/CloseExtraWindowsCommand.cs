/*
 * Acts on the browser bound to the calling thread and picks its steps by matching the driver's
 * runtime type name against resolved strings. One match returns at once. A second sends a Control
 * key chord to an element found by XPath, then moves to the last window handle. A third closes the
 * current window and moves to the last remaining handle. If moving to a window throws, the driver
 * is closed through DriverRegistry, and a thread with no registered browser does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OpenQA.Selenium;
using UBotPlugin;

// ReSharper disable CheckNamespace
sealed class CloseExtraWindowsCommand : IUBotCommand
{
    /// <summary>
    /// The list is empty, so the command exposes no parameters and Execute ignores parameterValues.
    /// </summary>
    private readonly List<UBotParameterDefinition> parameters = new List<UBotParameterDefinition>{};

    public CloseExtraWindowsCommand()
    {
    }

    public string Category => ResourceStringLoader.ResolveString(2017481121);

    public string CommandName => ResourceStringLoader.ResolveString(2017481752);

    public bool IsContainer => false;

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions => parameters;

    public UBotVersion UBotVersion => UBotVersion.Standard;

    public void Execute(IUBotStudio iUBotStudio, Dictionary<string, string> parameterValues)
    {
        // Browsers are registered per managed thread id, so this only finds the browser opened on
        // the same thread.
        var instance = Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(instance)) 
            return;
        IWebDriver driver = DriverRegistry.GetDriver(instance);

        if (driver.GetType().ToString().Contains(ResourceStringLoader.ResolveString(2017481992)))
            return;

        if (driver.GetType().ToString().Contains(ResourceStringLoader.ResolveString(2017479663))) 
        {
            try
            {
                driver.FindElement(By.XPath(ResourceStringLoader.ResolveString(2017481826))).SendKeys(Keys.Control + ResourceStringLoader.ResolveString(2017481839));
                Thread.Sleep(500);
            }
            catch
            {
                // Sends the same key chord once more; if this second attempt also throws, the
                // exception leaves Execute.
                driver.FindElement(By.XPath(ResourceStringLoader.ResolveString(2017481826))).SendKeys(Keys.Control + ResourceStringLoader.ResolveString(2017481839));
                Thread.Sleep(500);
            }
            try 
            {
                driver.SwitchTo().Window(driver.WindowHandles.Last());
                driver.WindowHandles.Count.ToString();
                var currentHandle = driver.CurrentWindowHandle;
            }
            catch 
            {
                DriverRegistry.CloseDriver(instance);
            }
        }

        // This is not an else branch, so a type name containing both resolved strings runs both
        // blocks.
        if (driver.GetType().ToString().Contains(ResourceStringLoader.ResolveString(2017479666)))
        {
            try
            {
                driver.Close();
                driver.SwitchTo().Window(driver.WindowHandles.Last());
            }
            catch 
            {
                DriverRegistry.CloseDriver(instance);
            }

            try
            {
                driver.SwitchTo().Window(driver.WindowHandles.Last());
            }
            catch 
            {
                DriverRegistry.CloseDriver(instance); 
            }
            
        }

        
    }
}
