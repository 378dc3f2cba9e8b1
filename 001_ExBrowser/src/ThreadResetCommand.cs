using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

using OpenQA.Selenium;

/// <summary>
/// Command with no parameters that closes the browser of the thread running it.
/// </summary>
internal sealed class ThreadResetCommand : UBotPlugin.IUBotCommand {
	/// <summary>
	/// Never filled, so the command shows no parameters.
	/// </summary>
	private readonly List<UBotPlugin.UBotParameterDefinition> parameters = new List<UBotPlugin.UBotParameterDefinition>();
	public string Category {
		get {
			return ResourceStringLoader.ResolveString(2017481121);
		}
	}

	public string CommandName {
		get {
			return ResourceStringLoader.ResolveString(2017481762);
		}
	}
	public bool IsContainer {
		get {
			return false;
		}
	}
	public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions {
		get {
			return parameters;
		}
	}
	public UBotPlugin.UBotVersion UBotVersion {
		get {
			return UBotPlugin.UBotVersion.Standard;
		}
	}

	/// <summary>
	/// Acts on the calling thread's managed id. Every exception is swallowed, so this command never
	/// stops the script.
	/// </summary>
	public void Execute(UBotPlugin.IUBotStudio a, Dictionary<string, string> e) {
		// The managed thread id is the key of the driver map that ThreadRegistry.HasBrowser
		// checks.
		int threadId = Thread.CurrentThread.ManagedThreadId;
		try {
			DriverRegistry.CloseDriver(threadId);
		} catch (Exception) {
		}
	}
}
