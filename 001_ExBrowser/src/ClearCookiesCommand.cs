/*
 * Deletes every cookie in the Selenium driver tied to the calling thread. It takes no parameters
 * and does nothing when that thread has no registered browser.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;
using UBotPlugin;

internal sealed class ClearCookiesCommand : global::UBotPlugin.IUBotCommand {
    private readonly global::System.Collections.Generic.List<global::UBotPlugin.UBotParameterDefinition> parameters = new global::System.Collections.Generic.List<global::UBotPlugin.UBotParameterDefinition>();

    public global::System.Collections.Generic.IEnumerable<global::UBotPlugin.UBotParameterDefinition> ParameterDefinitions {
        get {
            return parameters;
        }
    }

    public global::UBotPlugin.UBotVersion UBotVersion {
        get {
            return global::UBotPlugin.UBotVersion.Standard;
        }
    }

    public string Category {
        get {
            return ResourceStringLoader.ResolveString(2017489225);
        }
    }

    public string CommandName {
        get {
            return ResourceStringLoader.ResolveString(2017489321);
        }
    }

    public bool IsContainer {
        get {
            return false;
        }
    }

    public void Execute(global::UBotPlugin.IUBotStudio studio, global::System.Collections.Generic.Dictionary<string, string> parameterValues) {
        // The managed thread id is the key for both ThreadRegistry and DriverRegistry, so the
        // command reaches only a browser registered under this same thread.
        int threadId = global::System.Threading.Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(threadId)) {
            return;
        }
        OpenQA.Selenium.IWebDriver driver = DriverRegistry.GetDriver(threadId);
        try {
            driver.Manage().Cookies.DeleteAllCookies();
        }
        catch (global::System.Exception ex) {
            // Failures are not rethrown. They are logged under the thread id as a resolved message
            // followed, on the next line, by the exception text.
            ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017489292) + global::System.Environment.NewLine + ex);
        }
    }
}
