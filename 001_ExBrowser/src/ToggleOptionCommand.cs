/*
 * Tears down all browser state in a fixed order: it closes every registered driver, deletes proxy
 * extensions, clears error logs and cookies, and forces a garbage collection. A single string
 * parameter with two options, defaulting to the second, decides whether it then also waits for
 * finalizers.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;

internal sealed class ToggleOptionCommand : global::UBotPlugin.IUBotCommand {

    private readonly global::System.Collections.Generic.List<global::UBotPlugin.UBotParameterDefinition> parameters = new global::System.Collections.Generic.List<global::UBotPlugin.UBotParameterDefinition>();

    public ToggleOptionCommand() {
        // The parameter name, both options and the default all come from ResourceStringLoader.
        // Execute compares against the same resolved strings, so the two must match.
        global::UBotPlugin.UBotParameterDefinition definition = new global::UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017482135), global::UBotPlugin.UBotType.String) { Options = new string[] {ResourceStringLoader.ResolveString(2017482233), ResourceStringLoader.ResolveString(2017482211)}, DefaultValue = ResourceStringLoader.ResolveString(2017482211)};
        parameters.Add(definition);
    }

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
            return ResourceStringLoader.ResolveString(2017482220);
        }
    }

    public bool IsContainer {
        get {
            return false;
        }
    }

    public void Execute(global::UBotPlugin.IUBotStudio studio, global::System.Collections.Generic.Dictionary<string, string> parameterValues) {
        DriverRegistry.CloseAllDrivers();
        StepRunner.DeleteProxyExtensions();
        StepRunner.ClearErrorLogs();
        StepRunner.ClearCookies();
        StepRunner.CollectGarbage();
        // The dictionary lookup throws if the parameter key is missing. Any value other than the
        // first option, including the default, skips the finalizer wait.
        if (parameterValues[ResourceStringLoader.ResolveString(2017482135)] == ResourceStringLoader.ResolveString(2017482233)) {
            StepRunner.WaitForFinalizers();
        }
    }


    /// <summary>
    /// Runs the same teardown without a studio instance. Execute never reads studio, so passing
    /// null works.
    /// </summary>
    public static void RunWithArguments(global::System.Collections.Generic.Dictionary<string, string> parameterValues) {
        new ToggleOptionCommand().Execute(null, parameterValues);
    }
}
