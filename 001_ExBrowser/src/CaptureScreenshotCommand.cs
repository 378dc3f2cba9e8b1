/*
 * A UBot command that crops the browser screenshot of the current thread to a rectangle and saves
 * it to a file as JPEG or PNG. The constructor declares x, y, width, height, path and format
 * parameters under resolved keys, and Execute reads the values back with those same keys, so the
 * two places must stay in step. If no browser is registered for the thread, nothing happens.
 * Failures are logged against the thread id, and a failed crop or save is also reported; only a
 * missing format key escapes.
 */
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using UBotPlugin;

internal sealed class CaptureScreenshotCommand : IUBotCommand
{
    private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public CaptureScreenshotCommand()
    {
        parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488592), UBotType.String));
        parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488600), UBotType.String));
        parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488576), UBotType.String));
        parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488588), UBotType.String));
        parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488895), UBotType.String));
        var formatParameter = new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488443), UBotType.String);
        formatParameter.Options = new[]
        {
            ResourceStringLoader.ResolveString(2017488427),
            ResourceStringLoader.ResolveString(2017488405)
        };
        // The default is the option that Execute maps to JPEG.
        formatParameter.DefaultValue = ResourceStringLoader.ResolveString(2017488427);
        parameterDefinitions.Add(formatParameter);
    }

    public string Category
    {
        get { return ResourceStringLoader.ResolveString(2017488415); }
    }

    public string CommandName
    {
        get { return ResourceStringLoader.ResolveString(2017488185); }
    }

    public bool IsContainer
    {
        get { return false; }
    }

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions
    {
        get { return parameterDefinitions; }
    }

    public UBotVersion UBotVersion
    {
        get { return UBotVersion.Standard; }
    }

    public void Execute(IUBotStudio ubotStudio,
        Dictionary<string, string> parameters)
    {
        // Browser and driver are looked up by managed thread id, so the command acts on the
        // browser started on this same thread.
        var threadId = Thread.CurrentThread.ManagedThreadId;

        if (!ThreadRegistry.HasBrowser(threadId))
        {
            return;
        }

        var driver = DriverRegistry.GetDriver(threadId);

        // This read is outside the try, so a missing format key throws out of Execute instead of
        // being logged.
        var format = parameters[ResourceStringLoader.ResolveString(2017488443)];

        try
        {
            var path = parameters[ResourceStringLoader.ResolveString(2017488895)];

            // A non-numeric value throws FormatException, which the outer catch logs, and no file
            // is written.
            var x =
                Convert.ToInt32(parameters[ResourceStringLoader.ResolveString(2017488592)]);

            var y =
                Convert.ToInt32(parameters[ResourceStringLoader.ResolveString(2017488600)]);

            var width =
                Convert.ToInt32(parameters[ResourceStringLoader.ResolveString(2017488576)]);

            var height =
                Convert.ToInt32(parameters[ResourceStringLoader.ResolveString(2017488588)]);

            // GDI+ needs the source stream open for the Bitmap's whole life, so the bitmap is
            // disposed before the stream.
            using (var stream = new System.IO.MemoryStream(
                ((ITakesScreenshot) driver).GetScreenshot().AsByteArray))
            using (var screenshot = new Bitmap(stream))
            {
                // The area is in screenshot pixels. For example, 0, 0, 200, 100 keeps the top-left
                // 200 by 100 block. An area reaching past the image makes Clone throw, and the
                // inner catch handles that.
                var area =
                    new Rectangle(x, y, width, height);
                try
                {
                    using (var cropped = screenshot.Clone(area, screenshot.PixelFormat))
                    {
                        // A format that matches neither option saves nothing and reports nothing.
                        if (format == ResourceStringLoader.ResolveString(2017488427))
                        {
                            cropped.Save(path, ImageFormat.Jpeg);
                        }
                        else if (format == ResourceStringLoader.ResolveString(2017488405))
                        {
                            cropped.Save(path, ImageFormat.Png);
                        }
                    }
                }
                catch (Exception)
                {
                    // Crop and save failures are both shown to the user and logged with the same
                    // message, unlike the outer catch, which only logs.
                    ErrorReporter.Report(ResourceStringLoader.ResolveString(2017488129));
                    ErrorLogger.Log(threadId,
                        ResourceStringLoader.ResolveString(2017488129));
                }
            }
        }
        catch (Exception exception)
        {
            // Any other failure, such as a bad number, is logged with the exception text appended
            // and is not shown to the user.
            ErrorLogger.Log(threadId,
                ResourceStringLoader.ResolveString(2017488215) + Environment.NewLine + exception);
        }
    }
}
