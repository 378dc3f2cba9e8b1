/*
 * Reads a JSON list of cookie strings from the file named by "File Path", turns each one into a
 * Selenium cookie through CookieStore.FromText, and adds it to the driver that DriverRegistry
 * holds for the calling thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using OpenQA.Selenium;
using UBotPlugin;

/// <summary>
/// Imports cookies from a JSON file into the browser driver that belongs to the calling thread. It
/// does nothing when ThreadRegistry.HasBrowser reports false for this thread.
/// </summary>
internal sealed class AddCookiesCommand : UBotPlugin.IUBotCommand
{
	public AddCookiesCommand()
	{
		parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition("File Path", UBotPlugin.UBotType.String));
	}


	public string Category => "Hidden Commands > Cookie";

	public string CommandName => "Import Cookies From File";

	public bool IsContainer => false;

	public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

	public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.All;

	public void Execute(UBotPlugin.IUBotStudio iUBotStudio, Dictionary<string, string> dictionary)
	{
		int managedThreadId = Thread.CurrentThread.ManagedThreadId;
		if (!ThreadRegistry.HasBrowser(managedThreadId))
		{
			return;
		}

		IWebDriver driver = DriverRegistry.GetDriver(managedThreadId);

		// The whole file is read and the parsed result is cast to List<string>. A failure to read,
		// parse, cast or convert is not caught here, so it leaves Execute.
		foreach (string cookie in (List<string>)JsonListParser.Deserialize(File.ReadAllText(dictionary["File Path"])))
		{
			Cookie cookie2 = CookieStore.FromText(cookie);
			// Only the add itself is guarded. A rejected cookie is logged under the thread id and
			// the loop goes on to the next one.
			try
			{
				driver.Manage().Cookies.AddCookie(cookie2);
			}
			catch (Exception ex)
			{
				ErrorLogger.Log(managedThreadId, "Something went wrong while trying to add a cookie." + Environment.NewLine + ex);
			}
		}
	}

	private readonly List<UBotPlugin.UBotParameterDefinition> parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();
}
