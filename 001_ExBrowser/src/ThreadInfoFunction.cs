/*
 * Host function with no parameters that returns, as a list, the log entries ErrorLogger keeps for
 * the calling thread's managed id. This is the same key the commands use when they log.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

internal sealed class ThreadInfoFunction : UBotPlugin.IUBotFunction
{
    /// <summary>
    /// Set by Execute and exposed through ReturnValue, so it stays null until Execute has run.
    /// </summary>
    private List<string> _returnValue;

    readonly List<UBotPlugin.UBotParameterDefinition> _parameterDefinitions =
        new List<UBotPlugin.UBotParameterDefinition>();

    public string Category => ResourceStringLoader.ResolveString(2017490905);

    public string FunctionName => ResourceStringLoader.ResolveString(2017490489);

    public void Execute(UBotPlugin.IUBotStudio uBotStudio, Dictionary<string, string> e)
    {
        int abc = Thread.CurrentThread.ManagedThreadId;
        _returnValue = ErrorLogger.GetLog(abc);
    }

    public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => _parameterDefinitions;

    public object ReturnValue => _returnValue;

    public UBotPlugin.UBotType ReturnValueType => UBotPlugin.UBotType.UBotList;

    public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.Standard;
}
