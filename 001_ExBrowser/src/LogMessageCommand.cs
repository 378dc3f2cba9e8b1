/*
 * Host command that formats its single string parameter through MessageHelper and adds it, behind
 * a resource-string prefix, to the log kept for the calling thread's managed id.
 * ThreadInfoFunction reads back that same per-thread log.
 */
using System.Collections.Generic;
using System.Threading;

internal sealed class LogMessageCommand : UBotPlugin.IUBotCommand
{
    private readonly List<UBotPlugin.UBotParameterDefinition> _parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();

    public LogMessageCommand()
    {
        _parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017484694), UBotPlugin.UBotType.String));
    }

    public string Category => ResourceStringLoader.ResolveString(2017484640);

    public string CommandName => ResourceStringLoader.ResolveString(2017484679);

    public bool IsContainer => false;

    public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => _parameterDefinitions;

    public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.Standard;

    public void Execute(UBotPlugin.IUBotStudio uBotStudio, Dictionary<string, string> parameters)
    {
        // Unlike the browser commands, this needs no registered browser, so the message is logged
        // on any thread.
        string message = MessageHelper.Format(parameters[ResourceStringLoader.ResolveString(2017484694)]);
        ErrorLogger.Log(Thread.CurrentThread.ManagedThreadId, ResourceStringLoader.ResolveString(2017484777) + message);
    }
}
