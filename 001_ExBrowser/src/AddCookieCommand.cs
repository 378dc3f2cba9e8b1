/*
 * Defines a UBot command that adds a cookie, built from its Name and Value parameters, to the
 * browser driven by the calling thread. The thread's managed id is the key for both the browser
 * check and the driver lookup. On a thread with no registered browser the command does nothing,
 * and failures from the driver are written to that thread's error log instead of being thrown.
 */
using System;
using System.Collections.Generic;

using OpenQA.Selenium;
using UBotPlugin;

internal sealed class AddCookieCommand : IUBotCommand
{
    private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public AddCookieCommand()
    {
        parameterDefinitions.Add(new UBotParameterDefinition("Name", UBotType.String));
        parameterDefinitions.Add(new UBotParameterDefinition("Value", UBotType.String));
    }

    public string Category
    {
        get
        {
            return "ExBrowser Cookie Management";
        }
    }

    public string CommandName
    {
        get
        {
            return "Add Cookie";
        }
    }

    public bool IsContainer
    {
        get
        {
            return false;
        }
    }

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions
    {
        get
        {
            return parameterDefinitions;
        }
    }

    public UBotVersion UBotVersion
    {
        get
        {
            return UBotVersion.Standard;
        }
    }

    public void Execute(IUBotStudio sender, Dictionary<string, string> parameters)
    {
        int managedThreadId = global::System.Threading.Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(managedThreadId))
        {
            return;
        }
        IWebDriver webDriver = DriverRegistry.GetDriver(managedThreadId);
        // Only name and value are set on the cookie. It is created outside the try, so only
        // failures of the AddCookie call are logged.
        Cookie cookie = new Cookie(parameters["Name"], parameters["Value"]);
        try
        {
            webDriver.Manage().Cookies.AddCookie(cookie);
        }
        catch (Exception ex)
        {
            ErrorLogger.Log(managedThreadId, "Adding cookie failed: " + Environment.NewLine + ex);
        }
    }
}
