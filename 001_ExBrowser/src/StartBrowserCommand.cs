using System.Text.RegularExpressions;
using System.Threading;

/// <summary>
/// Starts this thread's browser from the token that Open Browser returns
/// ("&lt;Browser:name&gt;&lt;Address:url&gt;"), with the option string that the option functions build
/// (entries joined by "|AND|") and a proxy, then opens the address. A text that is no token is
/// taken as the browser name alone.
/// </summary>
internal sealed class StartBrowserCommand : UBotPlugin.IUBotCommand
{
	public StartBrowserCommand()
	{
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Browser", UBotPlugin.UBotType.String));
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Options", UBotPlugin.UBotType.String));
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("Proxy", UBotPlugin.UBotType.String));
	}

	public string Category => "Browser";

	public string CommandName => "Start Browser";

	public bool IsContainer => false;

	public System.Collections.Generic.IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

	public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.Standard;

	public void Execute(UBotPlugin.IUBotStudio iUBotStudio, System.Collections.Generic.Dictionary<string, string> dictionary)
	{
		int managedThreadId = Thread.CurrentThread.ManagedThreadId;
		Match token = Regex.Match(dictionary["Browser"], "^<Browser:(.*?)><Address:(.*)>$");
		string browser = token.Success ? token.Groups[1].Value : dictionary["Browser"];
		DriverRegistry.StartDriver(managedThreadId, browser, dictionary["Options"], dictionary["Proxy"]);
		if (token.Success && token.Groups[2].Value != string.Empty && ThreadRegistry.HasBrowser(managedThreadId))
		{
			DriverRegistry.GetDriver(managedThreadId).Navigate().GoToUrl(token.Groups[2].Value);
		}
	}

	private readonly System.Collections.Generic.List<UBotPlugin.UBotParameterDefinition> parameterDefinitions = new System.Collections.Generic.List<UBotPlugin.UBotParameterDefinition>();
}
