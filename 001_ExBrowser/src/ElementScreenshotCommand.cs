using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;

using OpenQA.Selenium;

internal sealed class ElementScreenshotCommand : UBotPlugin.IUBotCommand {
	private readonly List<UBotPlugin.UBotParameterDefinition> parameters = new List<UBotPlugin.UBotParameterDefinition> {
		new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488774), UBotPlugin.UBotType.String),
		new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488895), UBotPlugin.UBotType.String),
		new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488851), UBotPlugin.UBotType.String) {
																								   Options = new List<string>(new[] { ResourceStringLoader.ResolveString(2017488843), ResourceStringLoader.ResolveString(2017488435) }),
																								   DefaultValue = ResourceStringLoader.ResolveString(2017488843)
																							   },
		new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017488443), UBotPlugin.UBotType.String) {
																								   Options = new List<string>(new[] { ResourceStringLoader.ResolveString(2017488427), ResourceStringLoader.ResolveString(2017488405) }),
																								   DefaultValue = ResourceStringLoader.ResolveString(2017488427)
																							   }
	};
	public string Category {
		get {
			return ResourceStringLoader.ResolveString(2017488415);
		}
	}

	public string CommandName {
		get {
			return ResourceStringLoader.ResolveString(2017488483);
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
	/// Does nothing unless the current thread is registered. Otherwise the window is maximised for
	/// the capture and restored to its earlier size at the end.
	/// </summary>
	public void Execute(UBotPlugin.IUBotStudio a, Dictionary<string, string> e) {
		IWebDriver driver;
		IWebElement element;
		int threadId = Thread.CurrentThread.ManagedThreadId;
		if (!ThreadRegistry.HasBrowser(threadId)) {
			return;
		}
		driver = DriverRegistry.GetDriver(threadId);
		string imageFormat = e[ResourceStringLoader.ResolveString(2017488443)];
		Point location;
		Size size;
		Size originalSize = driver.Manage().Window.Size;
		driver.Manage().Window.Maximize();
		element = SelectorElementFinder.FindElement(driver, e[ResourceStringLoader.ResolveString(2017488774)]);
		// Drivers whose type name contains this text skip the hover and the one-second wait before
		// the screenshot.
		if (!driver.GetType().ToString().Contains(ResourceStringLoader.ResolveString(2017479663))) {
			new OpenQA.Selenium.Interactions.Actions(driver).MoveToElement(element).Perform();
			Thread.Sleep(1000);
		}
		Screenshot screenshot = ((ITakesScreenshot) driver).GetScreenshot();
		// With the first option the crop uses the element's reported location. With the second it
		// uses the location after scrolling into view, which requires the element to be a
		// RemoteWebElement.
		if (e[ResourceStringLoader.ResolveString(2017488851)] == ResourceStringLoader.ResolveString(2017488843)) {
			location = element.Location;
			size = element.Size;
		} else {
			OpenQA.Selenium.Remote.RemoteWebElement remoteElement = (OpenQA.Selenium.Remote.RemoteWebElement) element;
			location = remoteElement.LocationOnScreenOnceScrolledIntoView;
			size = remoteElement.Size;
		}
		MemoryStream stream = new MemoryStream(screenshot.AsByteArray);
		try {
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(stream);
			Rectangle area = new Rectangle(location, size);
			try {
				// Clone throws when the rectangle extends past the screenshot. That error, like a
				// failed save, is only logged and no file is written.
				System.Drawing.Bitmap cropped = image.Clone(area, image.PixelFormat);
				// An image format matching neither option saves nothing.
				if (imageFormat == ResourceStringLoader.ResolveString(2017488427)) {
					cropped.Save(e[ResourceStringLoader.ResolveString(2017488895)], System.Drawing.Imaging.ImageFormat.Jpeg);
				} else if (imageFormat == ResourceStringLoader.ResolveString(2017488405)) {
					cropped.Save(e[ResourceStringLoader.ResolveString(2017488895)], System.Drawing.Imaging.ImageFormat.Png);
				}
				cropped.Dispose();
			} catch (Exception ex) {
				ErrorLogger.Log(threadId,
				       ResourceStringLoader.ResolveString(2017488459) + e[ResourceStringLoader.ResolveString(2017488774)] + ResourceStringLoader.ResolveString(2017480815) +
				       Environment.NewLine + ex);
			}
			image.Dispose();
		} finally {
			stream.Dispose();
		}
		driver.Manage().Window.Size = originalSize;
	}
}
