/*
 * Plugin command that saves a screenshot from the browser tied to the calling workflow thread. It
 * declares two parameters: the output file name and a format with two options. Execute looks the
 * driver up by the managed thread id, captures the page and writes it as JPEG or PNG. Failures
 * inside its try block are logged against that id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;
using UBotPlugin;

sealed class ScreenshotCommand : IUBotCommand
{
    readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public ScreenshotCommand()
    {
        // This parameter's value is passed to SaveAsFile as the output file name.
        parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488895), UBotType.String));

        // The format parameter offers two choices and defaults to the first, which Execute maps to
        // JPEG.
        UBotParameterDefinition tmp = new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488443), UBotType.String);
        tmp.Options = new string[] { ResourceStringLoader.ResolveString(2017488427), ResourceStringLoader.ResolveString(2017488405) };
        tmp.DefaultValue = ResourceStringLoader.ResolveString(2017488427);
        parameterDefinitions.Add(tmp);
    }

    public string Category => ResourceStringLoader.ResolveString(2017488415);

    public string CommandName => ResourceStringLoader.ResolveString(2017488530);

    public bool IsContainer => false;

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

    public UBotVersion UBotVersion => UBotVersion.Standard;

    public void Execute(IUBotStudio bot, Dictionary<string, string> parameters)
    {

        // get driver
        int workflowId = Thread.CurrentThread.ManagedThreadId;

        // The managed thread id serves as the workflow key. With no browser registered for it, the
        // command returns without saving or logging anything.
        if (!ThreadRegistry.HasBrowser(workflowId))
        {
            return;
        }

        IWebDriver driver = DriverRegistry.GetDriver(workflowId);
        // The format is read before the try block, so a missing format key throws to the caller
        // instead of being logged.
        string format = parameters[ResourceStringLoader.ResolveString(2017488443)];
        try
        {
            // If the driver does not implement ITakesScreenshot, this cast throws and the error is
            // logged below.
            Screenshot ss = ((ITakesScreenshot)driver).GetScreenshot();

            // Save screenshot to the local file system
            if (format == ResourceStringLoader.ResolveString(2017488427))
            {
                ss.SaveAsFile(parameters[ResourceStringLoader.ResolveString(2017488895)], ScreenshotImageFormat.Jpeg);
            }
            else if (format == ResourceStringLoader.ResolveString(2017488405))
            {
                // A format equal to neither option skips both branches: the screenshot is taken,
                // but nothing is saved and nothing is logged.
                ss.SaveAsFile(parameters[ResourceStringLoader.ResolveString(2017488895)], ScreenshotImageFormat.Png);
            }
        }
        catch (Exception e)
        {
            // The log entry joins a fixed message with the full exception text on a new line,
            // keyed by the same workflow id; nothing is rethrown.
            ErrorLogger.Log(workflowId, ResourceStringLoader.ResolveString(2017488626) + Environment.NewLine + e);
        }
    }
}
