using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows;
using System.Xml;
using Microsoft.Win32;
using UBotPlugin;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using Selenium;
using Selenium.Internal.SeleniumEmulation;

/// <summary>
/// Clears the element that a selector string finds in the calling thread's browser.
/// </summary>
internal sealed class ClearElementCommand : IUBotCommand
{
    private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public ClearElementCommand()
    {
        // This resource id is also the key that Execute reads from parameters, so both must stay
        // the same.
        this.parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017484915), UBotType.String));
    }

    public string Category
    {
        get
        {
            return ResourceStringLoader.ResolveString(2017485568);
        }
    }

    public string CommandName
    {
        get
        {
            return ResourceStringLoader.ResolveString(2017484910);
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
            return this.parameterDefinitions;
        }
    }

    public UBotVersion UBotVersion
    {
        get
        {
            return UBotVersion.Standard;
        }
    }

    public void Execute(IUBotStudio uBotStudio, Dictionary<string, string> parameters)
    {
        // Registration and the driver are both looked up by the calling thread's managed id.
        int manageThreadId = Thread.CurrentThread.ManagedThreadId;
        // Returns silently when ThreadRegistry.HasBrowser rejects this thread id.
        if (!ThreadRegistry.HasBrowser(manageThreadId))
        {
            return;
        }
        // The lookup is outside the try, so its failures propagate. A missing parameter key throws
        // KeyNotFoundException.
        IWebElement webElement = SelectorElementFinder.FindElement(DriverRegistry.GetDriver(manageThreadId), parameters[ResourceStringLoader.ResolveString(2017484915)]);
        try
        {
            webElement.Clear();
        }
        catch (Exception ex)
        {
            // Clear failures are logged for this thread instead of thrown.
            ErrorLogger.Log(manageThreadId, string.Concat(new object[]
            {
                ResourceStringLoader.ResolveString(2017484875),
                webElement,
                ResourceStringLoader.ResolveString(2017480815),
                Environment.NewLine,
                ex
            }));
        }
    }
}
