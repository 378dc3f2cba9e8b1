/*
 * Reloads the page of the calling thread's browser by sending a keystroke rather than making a
 * driver call. First it sets a random ten-character page title, so that
 * KeyboardInput.SendReloadKey receives that title. After the key is sent, it restores the original
 * title. The command does nothing when the thread has no browser.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenQA.Selenium;
using UBotPlugin;

internal sealed class ReloadPageCommand : global::UBotPlugin.IUBotCommand {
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
            return ResourceStringLoader.ResolveString(2017481121);
        }
    }

    public string CommandName {
        get {
            return ResourceStringLoader.ResolveString(2017482017);
        }
    }

    public bool IsContainer {
        get {
            return false;
        }
    }

    public void Execute(global::UBotPlugin.IUBotStudio studio, global::System.Collections.Generic.Dictionary<string, string> parameterValues) {
        int threadId = global::System.Threading.Thread.CurrentThread.ManagedThreadId;
        if (!ThreadRegistry.HasBrowser(threadId)) {
            return;
        }
        OpenQA.Selenium.IWebDriver driver = DriverRegistry.GetDriver(threadId);
        // A driver whose runtime type name contains a resolved marker string is refused: a message
        // is logged and nothing else happens.
        if (driver.GetType().ToString().Contains(ResourceStringLoader.ResolveString(2017481992))) {
            ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017482102));
            return;
        }
        try {
            string originalTitle = driver.Title;
            string tempTitle = PageTitleHelper.RandomTitle(10);
            PageTitleHelper.SetTitle(driver, tempTitle);
            // The two 250 ms pauses separate the title change, the key send and the title restore,
            // adding 500 ms in total.
            global::System.Threading.Thread.Sleep(250);
            KeyboardInput.SendReloadKey(tempTitle, string.Empty);
            global::System.Threading.Thread.Sleep(250);
            // The original title is restored only if no earlier step throws. If one does, the
            // random title stays in place and the exception is logged.
            PageTitleHelper.SetTitle(driver, originalTitle);
        }
        catch (global::System.Exception ex) {
            ErrorLogger.Log(threadId, ResourceStringLoader.ResolveString(2017482162) + global::System.Environment.NewLine + ex);
        }
    }
}
