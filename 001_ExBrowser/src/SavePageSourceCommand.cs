/*
 * A UBot command that writes the page source from the calling thread's Selenium driver to a file
 * path passed as its one parameter. It does nothing when ThreadRegistry has no browser for this
 * managed thread. Failures while reading the source or writing the file are logged rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;
using System.IO;
using System.Runtime.CompilerServices;
using UBotPlugin;
using ExBrowser;
using OpenQA.Selenium;

internal sealed class SavePageSourceCommand : IUBotCommand
{
	public bool IsContainer
	{
		get
		{
			return false;
		}
	}

	public string Category
	{
		get
		{
			return ResourceStringLoader.ResolveString(2017481166);
		}
	}

	public string CommandName
	{
		get
		{
			return ResourceStringLoader.ResolveString(2017482330);
		}
	}

	public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
	{
		// The managed thread id is the key that ties this call to its browser, its driver and its
		// error log entries.
		int managedThreadId = Thread.CurrentThread.ManagedThreadId;
		bool flag = !ThreadRegistry.HasBrowser(managedThreadId);
		if (flag)
		{
			return;
		}
		else
		{
			IWebDriver driver = DriverRegistry.GetDriver(managedThreadId);
			// This lookup sits outside the try, so a missing parameter key throws
			// KeyNotFoundException to the caller instead of being logged.
			string path = parameters[ResourceStringLoader.ResolveString(2017482366)];
			try
			{
				string pageSource = driver.PageSource;
				// This StreamWriter constructor overwrites an existing file and writes UTF-8.
				using (StreamWriter writer = new StreamWriter(path))
				{
					writer.Write(pageSource);
				}
			}
			catch (Exception Exception)
			{
				ErrorLogger.Log(managedThreadId, ResourceStringLoader.ResolveString(2017482423) + Environment.NewLine + path + Environment.NewLine + Exception);
			}
		}
	}

	public IEnumerable<UBotParameterDefinition> ParameterDefinitions
	{
		get
		{
			return this.parameterDefinitions;
		}
	}

	public UBotVersion UBotVersion
	{
		get
		{
			return UBotVersion.Standard;
		}
	}

	/// <summary>
	/// The single string parameter's name is the same key that Execute reads the path from.
	/// </summary>
	private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>
	{
		new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017482366), UBotType.String)
	};
}
