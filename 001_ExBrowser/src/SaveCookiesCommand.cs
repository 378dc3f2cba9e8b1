/*
 * Writes every cookie of the calling thread's browser to a file whose path comes from the
 * command's single string parameter. Execute resolves the thread's driver, converts each cookie to
 * its ToString text, serializes that list with JsonListParser and writes it, creating or
 * overwriting the file. Nothing is written when the thread has no browser, and failures are logged
 * instead of rethrown.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;

internal sealed class SaveCookiesCommand : IUBotCommand
{
    private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public SaveCookiesCommand()
    {
        parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488895), UBotType.String));
    }

    public string Category
    {
        get
        {
            return ResourceStringLoader.ResolveString(2017489225);
        }
    }

    public string CommandName
    {
        get
        {
            return ResourceStringLoader.ResolveString(2017489049);
        }
    }

    public bool IsContainer
    {
        get
        {
            return false;
        }
    }

    public System.Collections.Generic.IEnumerable<UBotParameterDefinition> ParameterDefinitions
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

    public void Execute(IUBotStudio studio, System.Collections.Generic.Dictionary<string, string> arguments)
    {
        int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        // Same per-thread lookup as the other browser commands; a thread without a browser
        // silently does nothing.
        if (!ThreadRegistry.HasBrowser(threadId))
        {
            return;
        }
        OpenQA.Selenium.IWebDriver driver = DriverRegistry.GetDriver(threadId);
        try
        {
            // Cookies are stored as their ToString text rather than as separate fields, so any
            // reader of this file must parse that text form.
            string json = JsonListParser.Serialize(System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Select<OpenQA.Selenium.Cookie, string>(driver.Manage().Cookies.AllCookies, cookie => cookie.ToString())));
            System.IO.File.WriteAllText(arguments[ResourceStringLoader.ResolveString(2017488895)], json);
        }
        catch (System.Exception ex)
        {
            // Any exception, such as a bad path or an I/O error, is logged with the thread ID and
            // the full exception text, and the script carries on.
            ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017489142) + System.Environment.NewLine + ex);
        }
    }
}
