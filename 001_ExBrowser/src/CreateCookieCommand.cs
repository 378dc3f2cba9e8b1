/*
 * Script command that sets a cookie in the browser tied to the calling thread by assigning
 * document.cookie from JavaScript. The name/value text and the pipe-separated options are escaped
 * and spliced into the script as string literals. The options become semicolon-separated cookie
 * attributes, and any max_age option also adds an expires attribute that many seconds ahead; for
 * example, max_age=60 gives an expiry one minute out.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;
using UBotPlugin;

// ReSharper disable once CheckNamespace
internal sealed class CreateCookieCommand : IUBotCommand
{
    private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();

    public CreateCookieCommand()
    {
        var nameAndValue = new UBotParameterDefinition("Name and Value", UBotType.String);
        var options = new UBotParameterDefinition("Options", UBotType.String);
        nameAndValue.DefaultValue = ResourceStringLoader.ResolveString(2017487725);
        options.DefaultValue = ResourceStringLoader.ResolveString(2017487725);
        _parameterDefinitions.Add(nameAndValue);
        _parameterDefinitions.Add(options);
    }

    public string Category => "Web";

    public string CommandName => "CreateCookie";

    public bool IsContainer => false;

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions => _parameterDefinitions;

    public UBotVersion UBotVersion => UBotVersion.Standard;

    public void Execute(IUBotStudio iuBotStudio, Dictionary<string, string> actualParameters)
    {
        // The managed thread id is the key for the registered browser and driver. A thread without
        // a browser returns without doing anything.
        var currentWindowId = Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(currentWindowId))
        {
            return;
        }

        var driver = DriverRegistry.GetDriver(currentWindowId);
        try
        {
            ((IJavaScriptExecutor)driver).ExecuteScript("return (function(window,kv,o){var oo=o.split('|'),d=new Date();oo.forEach(u=>{if(u.indexOf('max_age=')!==-1)d.setTime(d.getTime()+(parseInt(u.replace('max_age=',''))*1000));});window.document.cookie=kv+';'+oo.join('|').replace('max_age=','max_age=;').replace(/\\|/g,';')+(o.indexOf('max_age=')!==-1?';expires='+d.toUTCString():'');})(window,'"
                                                       + EscapeScriptString(actualParameters["Name and Value"]) + "','"
                                                       + EscapeScriptString(actualParameters["Options"])
                                                       + "','')", string.Empty);
        }
        catch (Exception e)
        {
            // Script failures are added to the thread's log and not rethrown, so the command
            // never fails visibly.
            ErrorLogger.Log(currentWindowId, "Error" + Environment.NewLine + e);
        }
    }

    /// <summary>
    /// Makes text usable inside a single-quoted JavaScript literal. Backslashes are doubled first,
    /// so the backslashes added later for quotes and line breaks are not doubled again; for
    /// example, it's becomes it\'s. Null or empty input is returned unchanged.
    /// </summary>
    private static string EscapeScriptString(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }

        return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
    }
}
