/*
 * Defines a UBot command that types text into an element of the calling thread's browser, either
 * all at once or one character at a time with random pauses. The element comes from a selector, or
 * is the focused element when the selector is empty, and is cleared first when Clear Text is Yes.
 * Only the per-character loop is inside the logged try.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using OpenQA.Selenium;
using UBotPlugin;

internal sealed class TypeTextCommand : IUBotCommand
{
    private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public TypeTextCommand()
    {
        parameterDefinitions.Add(new UBotParameterDefinition("Element", UBotType.String));
        UBotParameterDefinition ubotParameterDefinition = new UBotParameterDefinition("Clear Text", UBotType.String);
        ubotParameterDefinition.Options = new string[] { "Yes", "No" };
        ubotParameterDefinition.DefaultValue = "Yes";
        parameterDefinitions.Add(ubotParameterDefinition);
        parameterDefinitions.Add(new UBotParameterDefinition("Text", UBotType.String));
        parameterDefinitions.Add(new UBotParameterDefinition("Minimum delay", UBotType.String)
        {
            DefaultValue = "0"
        });
        parameterDefinitions.Add(new UBotParameterDefinition("Maximum delay", UBotType.String)
        {
            DefaultValue = "0"
        });
    }

    public string Category
    {
        get
        {
            return "ExBrowser Mouse and Keyboard";
        }
    }

    public string CommandName
    {
        get
        {
            return "Type Text";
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
        string value = parameters["Text"];
        IWebElement webElement;
        // Element lookup and clearing happen outside the try, so failures there propagate instead
        // of being logged.
        if (parameters["Element"] != string.Empty)
        {
            webElement = SelectorElementFinder.FindElement(webDriver, parameters["Element"]);
        }
        else
        {
            webElement = webDriver.SwitchTo().ActiveElement();
        }
        if (parameters["Clear Text"] == "Yes")
        {
            webElement.Clear();
        }
        // Both delays start at 0 and parse failures are swallowed, so a bad value leaves that
        // delay at 0, and a bad minimum also skips parsing the maximum. Either delay at 0 sends
        // the whole text in one SendKeys call.
        int minimumDelay = 0;
        int maximumDelay = 0;
        try
        {
            minimumDelay = int.Parse(parameters["Minimum delay"]);
            maximumDelay = int.Parse(parameters["Maximum delay"]);
        }
        catch (Exception)
        {
        }
        if (minimumDelay == 0 || maximumDelay == 0)
        {
            webElement.SendKeys(value);
            return;
        }
        Random random = new Random();
        try
        {
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                webElement.SendKeys(c.ToString());
                // Random.Next excludes its upper bound, so delays of 50 and 150 give pauses of 50
                // to 149 ms. A minimum above the maximum makes Next throw after the first
                // character is sent, and that exception is logged.
                Thread.Sleep(random.Next(minimumDelay, maximumDelay));
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.Log(managedThreadId, "Type Text command failed for: " + parameters["Element"] + ", eh: " + Environment.NewLine + ex.ToString());
        }
    }
}
