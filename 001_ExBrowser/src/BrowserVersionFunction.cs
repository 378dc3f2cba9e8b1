/*
 * Returns, as a string, the browser version reported by the web driver registered for the calling
 * thread. Execute checks ThreadRegistry, takes the driver from DriverRegistry and reads its
 * capabilities, storing the result in a field that ReturnValue exposes. The function takes no
 * parameters.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;
using OpenQA.Selenium;
using System.Threading;

internal sealed class BrowserVersionFunction : IUBotFunction
{
    private readonly List<UBotParameterDefinition> parameters = new List<UBotParameterDefinition>();
    private string returnValue;

    public BrowserVersionFunction()
    {
    }

    public string Category
    {
        get
        {
            return "ExBrowser";
        }
    }

    public string FunctionName
    {
        get
        {
            return "Get ChromeDriver Version";
        }
    }

    public void Execute(IUBotStudio commandService, Dictionary<string, string> arguments)
    {
        int currentManagedThreadId = Thread.CurrentThread.ManagedThreadId;

        if (!ThreadRegistry.HasBrowser(currentManagedThreadId))
        {
            // With no browser for this thread, the result is reset to an empty string, so a value
            // from an earlier call does not leak through.
            this.returnValue = string.Empty;
            return;
        }

        OpenQA.Selenium.IWebDriver browser = DriverRegistry.GetDriver(currentManagedThreadId);

        try
        {
            var capabilities = ((OpenQA.Selenium.Remote.RemoteWebDriver)browser).Capabilities;

            this.returnValue = capabilities.GetCapability("version").ToString();
            // An empty "version" falls through to "browserVersion". A missing one makes ToString
            // throw, and the catch block then reads "browserVersion" instead.
            if (this.returnValue == string.Empty)
            {
                this.returnValue = capabilities.GetCapability("browserVersion").ToString();
            }
        }
        catch (Exception)
        {
            // Any exception in the try block leads here, including a failed RemoteWebDriver cast.
            // An exception from this line goes to the caller.
            this.returnValue = ((OpenQA.Selenium.Remote.RemoteWebDriver)browser).Capabilities.GetCapability("browserVersion").ToString();
        }
    }

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions
    {
        get
        {
            return this.parameters;
        }
    }

    public object ReturnValue
    {
        get
        {
            return this.returnValue;
        }
    }

    public UBotType ReturnValueType
    {
        get
        {
            return UBotType.String;
        }
    }

    public UBotVersion UBotVersion
    {
        get
        {
            return UBotVersion.Standard;
        }
    }
}
