/*
 * Starts, looks up and closes Selenium WebDriver instances, stored in a shared static dictionary
 * keyed by an integer id and guarded by WebDriversLock. StartDriver first closes any driver under
 * the same id. It then splits the options and proxy strings on "|AND|", builds Chrome or Firefox
 * settings from prefixed entries, and creates the driver. After that it applies window and timeout
 * settings through Manage() and finally registers the driver. Every entry is tested against every
 * prefix, so one entry can trigger several settings. Unsupported or malformed combinations show a
 * message and return before any driver is created.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.Remote;
using MessageBox = MessageHelper;

internal static class DriverRegistry {
    /// <summary>
    /// Creates the dictionary and the lock object before any member can use them.
    /// </summary>
    static DriverRegistry() {
        webDriversInternal = new Dictionary<int, IWebDriver>();
        WebDriversLock = new object();
    }
    #region Fields

    /// <summary>
    /// Maps a browser id to its driver. Adds and removals happen only while holding WebDriversLock.
    /// </summary>
    internal static readonly Dictionary<int, IWebDriver> webDriversInternal;
    internal static readonly object WebDriversLock;

    #endregion
    /// <summary>
    /// bid is the registry key, extension is a "|AND|"-separated list of prefixed options, and
    /// proxy is a prefixed proxy string that may be empty.
    /// </summary>
    public static void StartDriver(int bid, string browser, string extension, string proxy) {
        lock (WebDriversLock) {
            // CloseDriver takes the same lock again, which is allowed because Monitor locks are
            // reentrant. Closing first keeps the final Add from colliding with an old entry for
            // this id.
            CloseDriver(bid);
        }
        ErrorLogger.Clear(bid);
        // For example, "USERAGENT_abc|AND|ISMAXIMIZED_" becomes ["USERAGENT_abc", "ISMAXIMIZED_"].
        var extensions = extension.Split(new[] { "|AND|" }, StringSplitOptions.None);
        IWebDriver driver;
        string ext;
        switch (browser) {
            // Connects to a RemoteWebDriver at a fixed local address on port 5555. Only the value
            // of the last "IsRemote=|" entry is passed as a capability, because the loop
            // overwrites ext; with no such entry it is empty.
            case "Chrome":
                ErrorReporter.Report("Chrome", 1);
                ext = string.Empty;
                foreach (var e in extensions)
                    if (e.StartsWith("IsRemote=|")) {
                        ext = e.Replace("IsRemote=|", string.Empty);
                    }
                var ip = "http://127.0.0.1:5555/";
                var caps = new DesiredCapabilities();
                caps.SetCapability(ResourceStringLoader.ResolveString(2017479259), ext);
                driver = new RemoteWebDriver(new Uri(ip), caps);
                break;
            // Launches a local ChromeDriver, with the driver service's console window hidden.
            case "Chromium":

                var cs = ChromeDriverService.CreateDefaultService();
                cs.HideCommandPromptWindow = true;
                var co = new ChromeOptions();
                // The PROXY_, AUTHENTICATION_ and SOCKS5_ checks are independent. Each one strips
                // its own prefix from proxy before the next check runs.
                if (proxy != string.Empty) {
                    if (proxy.Contains("PROXY_")) {
                        proxy = proxy.Replace("PROXY_", string.Empty);
                        // With credentials the format is "PROXY_user:pass|AND|host:port". Here
                        // portSp becomes [user, pass] and UsePr becomes [host, port]. These values
                        // fill the script template's placeholders, and the script is packed with
                        // the manifest into a temporary zip that is loaded as an extension.
                        if (proxy.Contains("|AND|")) {
                            // The Guid makes the temp zip name unique for each start.
                            var fileName = Path.GetTempPath() + Guid.NewGuid() + ".zip";
                            var fs = new System.IO.FileStream(fileName, FileMode.Create);
                            var prox = proxy.Split(new[] { "|AND|" }, StringSplitOptions.None);
                            var portSp = prox[0].Split(':');
                            var UsePr = prox[1].Split(':');
                            var backgroundJs = PageTemplates.GetProxyScript();
                            backgroundJs = backgroundJs.Replace("%proxy_port", UsePr[1]);
                            backgroundJs = backgroundJs.Replace("%proxy_host", UsePr[0]);
                            backgroundJs = backgroundJs.Replace("%proxy_username", portSp[0]);
                            backgroundJs = backgroundJs.Replace("%proxy_password", portSp[1]);
                            backgroundJs = backgroundJs.Replace(ResourceStringLoader.ResolveString(2017479379), "PROXY_");
                            var zip = Archive.Create(fs, string.Empty);
                            var memstreamPac = new MemoryStream(Encoding.UTF8.GetBytes(backgroundJs));
                            zip.AddStream(Archive.ArchiveMode.Store, memstreamPac, "background.js", DateTime.Now, string.Empty);
                            var memstreamMFT = new MemoryStream(PageTemplates.GetProxyManifest());
                            zip.AddStream(Archive.ArchiveMode.Store, memstreamMFT, "manifest.json", DateTime.Now, string.Empty);
                            zip.Close();
                            co.AddExtension(fileName);
                        } else {
                            // Without "|AND|", a value such as "host:port" is used as both the
                            // HTTP and the SSL proxy.
                            var cp = new Proxy() {
                                HttpProxy = proxy,
                                SslProxy = proxy,
                            };
                            co.Proxy = cp;
                        }
                    }


                    if (proxy.Contains("AUTHENTICATION_")) {
                        proxy = proxy.Replace("AUTHENTICATION_", string.Empty);
                        if (proxy.Contains("|AND|")) {
                            MessageBox.Show("Format dont correct. Example: Username:Password");
                            return;
                        } else {
                            var arr = proxy.Split(':');
                            co.AddArguments($"--proxy-server=http://{arr[0]}:{ arr[1]}");
                        }
                    }

                    if (proxy.Contains("SOCKS5_")) {
                        proxy = proxy.Replace("SOCKS5_", string.Empty);
                        var arr = proxy.Split(new[] { "|AND|" }, StringSplitOptions.None);
                        co.AddArguments($"--proxy-server=socks5://{arr[0]}:{ arr[1]}");
                    }
                }

                // These checks have no else, so every prefix that matches an entry is applied.
                foreach (var str in extensions) {
                    // The text after the resolved prefix becomes a "--" command-line switch.
                    if (str.StartsWith(ResourceStringLoader.ResolveString(2017479048))) {
                        var arg = str.Replace(ResourceStringLoader.ResolveString(2017479048), string.Empty);
                        co.AddArgument("--" + arg);
                    }

                    if (str.StartsWith("EXTENSIONS_")) {
                        var arg1 = str.Replace("EXTENSIONS_", string.Empty);
                        co.AddExtension(arg1);
                    }

                    if (str.StartsWith("BROWSEREXECUTABLELOCATION_")) {
                        var arg2 = str.Replace("BROWSEREXECUTABLELOCATION_", string.Empty);
                        co.BinaryLocation = arg2;
                    }

                    if (str.StartsWith("USERAGENT_")) {
                        var arg4 = str.Replace("USERAGENT_", string.Empty);
                        co.AddArgument("--user-agent=" + arg4);
                    }
                    if (str.StartsWith("ISMAXIMIZED_")) {
                        co.AddArgument("--start-maximized");
                    }
                    if (str.StartsWith("WINDOWSIZE_")) {
                        var arg6 = str.Replace("WINDOWSIZE_", string.Empty);
                        co.AddArgument("--window-size=" + arg6);
                    }
                    // The text after the prefix is added verbatim, and an empty remainder is
                    // skipped.
                    if (str.StartsWith(ResourceStringLoader.ResolveString(2017478722))) {
                        var rawArgument = str.Replace(ResourceStringLoader.ResolveString(2017478722), string.Empty);
                        if (rawArgument != string.Empty)
                            co.AddArgument(rawArgument);
                    }
                    if (str.StartsWith("DOWNLOADDIRECTORY_")) {
                        var downloadpath = str.Replace("DOWNLOADDIRECTORY_", string.Empty);
                        if (downloadpath != string.Empty)
                            co.AddArgument("--download-directory=" + downloadpath);
                    }
                    // Both block options load prebuilt extension zips from the folder held in
                    // LogSource.sourceName.
                    if (str.StartsWith("BLOCKIMAGE_")) {
                        co.AddExtension(LogSource.sourceName + "\\BLOCKIMAGE.zip");
                    }
                    if (str.StartsWith("BLOCKFLASH_")) {
                        co.AddExtension(LogSource.sourceName + "\\BLOCKFLASH.zip");
                    }
                    
                    // Chromium gets its position as a startup argument. The post-start loop below
                    // skips Chromium, so the position is not set twice.
                    if (str.StartsWith("SETWINDOWPOSITION_")) {
                        var position = str.Replace("SETWINDOWPOSITION_", string.Empty).Split(',');
                        co.AddArgument(ResourceStringLoader.ResolveString(2017480453) + position[0] + ResourceStringLoader.ResolveString(2017480574) + position[1]);
                    }
                    // Any text after the prefix is ignored, and the browser starts on about:blank.
                    if (str.StartsWith("STARTUP_URL_")) {
                        co.AddArgument("about:blank");
                    }
                    if (str.StartsWith(ResourceStringLoader.ResolveString(2017480526))) {
                        co.AddArgument(ResourceStringLoader.ResolveString(2017480613));
                    }
                    if (str.StartsWith(ResourceStringLoader.ResolveString(2017480604))) {
                        co.AddArgument(ResourceStringLoader.ResolveString(2017480696));
                    }
                }

                // Creation happens under the lock with a 300-second command timeout. If the
                // capabilities report a "webdriver.remote.sessionid" other than the "n/a" default,
                // code 2 is reported.
                lock (WebDriversLock) {
                    driver = new ChromeDriver(cs, co, new TimeSpan(0, 0, 300));

                    var capabilities = ((RemoteWebDriver)driver).Capabilities;
                    if ((capabilities.GetCapability("webdriver.remote.sessionid") ?? "n/a").ToString() != "n/a")
                        ErrorReporter.Report("Remote via driver", 2);
                }
                break;
            // Builds a Firefox profile and options from the entries, then applies the proxy
            // settings to the profile.
            case "Firefox":
                var firefoxOptions = new FirefoxOptions();
                var firefoxProfile = new FirefoxProfile();
                var service = FirefoxDriverService.CreateDefaultService();
                foreach (var str in extensions) {
                    if (str.StartsWith("PROFILE_")) {
                        var pfname = str.Replace("PROFILE_", string.Empty);
                        // A name containing ":$" is treated as a profile directory path; any other
                        // name is looked up through FirefoxProfileManager. Either way a new
                        // profile object replaces the old one, so preferences set by earlier
                        // entries are dropped.
                        if (pfname.Contains(":$")) {
                            firefoxProfile = new FirefoxProfile(pfname);
                        } else {
                            var pm = new FirefoxProfileManager();
                            firefoxProfile = pm.GetProfile(pfname);
                        }
                    }
                    if (str.StartsWith(ResourceStringLoader.ResolveString(2017479048))) {
                        var preference = str.Replace(ResourceStringLoader.ResolveString(2017479048), string.Empty);
                        firefoxProfile.SetPreference(ResourceStringLoader.ResolveString(2017480360), preference);
                    }

                    if (str.StartsWith("EXTENSIONS_")) {
                        var arg1 = str.Replace("EXTENSIONS_", string.Empty);
                        firefoxProfile.AddExtension(arg1);
                    }

                    if (str.StartsWith("BROWSEREXECUTABLELOCATION_")) {
                        var arg2 = str.Replace("BROWSEREXECUTABLELOCATION_", string.Empty);
                        firefoxOptions.BrowserExecutableLocation = arg2;
                    }

                    // Both block options are unsupported for Firefox. Either one ends StartDriver
                    // with a message and starts no driver.
                    if (str.StartsWith("BLOCKFLASH_")) {
                        MessageBox.Show("This driver dont support options");
                        return;
                    }
                    if (str.StartsWith("ISMAXIMIZED_")) {
                        firefoxProfile.SetPreference("dom.disable_window_flip", true);
                    }
                    if (str.StartsWith("USERAGENT_")) {
                        var arg4 = str.Replace("USERAGENT_", string.Empty);
                        firefoxProfile.SetPreference("general.useragent.override", arg4);
                    }
                    if (str.StartsWith("BLOCKIMAGE_")) {
                        MessageBox.Show("This driver dont support options");
                        return;
                    }

                    // The format is "namePREFERENCEKEYvalue". A value of "true" or "false" (any
                    // case) is stored as a bool, "5" as the int 5, and any other text as a string.
                    // An empty remainder skips the entry.
                    if (str.StartsWith("ARRAYPREFERENCE_")) {
                        var preference = str.Replace("ARRAYPREFERENCE_", string.Empty);
                        if (preference == string.Empty) continue;
                        var value = preference.Split(new[] { "PREFERENCEKEY" }, StringSplitOptions.None);
                        switch (value[1].ToLower()) {
                            case "true":
                                firefoxProfile.SetPreference(value[0], true);
                                break;
                            case "false":
                                firefoxProfile.SetPreference(value[0], false);
                                break;
                            default:
                                try {
                                    // Non-numeric text throws FormatException and too-large
                                    // numbers such as "3000000000" throw OverflowException. Both
                                    // are caught, and the raw text is stored as a string
                                    // preference.
                                    var intVal = int.Parse(value[1]);
                                    firefoxProfile.SetPreference(value[0], intVal);
                                } catch (Exception) {
                                    firefoxProfile.SetPreference(value[0], value[1]);
                                }
                                break;
                        }
                    }

                    if (str.StartsWith("ARGUMENT_")) {
                        var arrFirefoxOptions = str.Replace("ARGUMENT_", string.Empty);
                        firefoxOptions.AddArgument(arrFirefoxOptions);
                    }

                    if (str.StartsWith("STARTUP_URL_")) {
                        firefoxOptions.AddArgument("about:blank");
                    }
                }

                // Firefox proxies are set as profile preferences; network.proxy.type 1 selects
                // manual proxy configuration.
                if (proxy != string.Empty) {
                    if (proxy.Contains("PROXY_")) {
                        proxy = proxy.Replace("PROXY_", string.Empty);
                        // Host and port come from the part after "|AND|", so
                        // "PROXY_u:p|AND|h:8080" sets host h and port 8080 for HTTP, SSL and the
                        // resolved preference names. A non-numeric port makes Convert.ToInt32
                        // throw.
                        if (proxy.Contains("|AND|")) {
                            var prox = proxy.Split(new[] { "|AND|" }, StringSplitOptions.None);
                            prox[0].Split(':');
                            var portSp = prox[1].Split(':');
                            var port = Convert.ToInt32(portSp[1]);
                            firefoxProfile.SetPreference("network.proxy.type", 1);
                            firefoxProfile.SetPreference("network.proxy.http", portSp[0]);
                            firefoxProfile.SetPreference("network.proxy.http_port", port);
                            firefoxProfile.SetPreference("network.proxy.ssl", portSp[0]);
                            firefoxProfile.SetPreference("network.proxy.ssl_port", port);
                            firefoxProfile.SetPreference(ResourceStringLoader.ResolveString(2017479934), portSp[0]);
                            firefoxProfile.SetPreference(ResourceStringLoader.ResolveString(2017479894), port);
                            firefoxProfile.SetPreference("network.proxy.share_proxy_settings", ResourceStringLoader.ResolveString(2017481493));
                        } else {
                            // Without "|AND|", Split returns the whole value as element 0, so
                            // "h:8080" gives host h and port 8080.
                            var proxyArr = proxy.Split(new[] { "|AND|" }, StringSplitOptions.None)[0].Split(':');
                            var port = Convert.ToInt32(proxyArr[1]);
                            firefoxProfile.SetPreference("network.proxy.type", 1);
                            firefoxProfile.SetPreference("network.proxy.http", proxyArr[0]);
                            firefoxProfile.SetPreference("network.proxy.http_port", port);
                            firefoxProfile.SetPreference("network.proxy.ssl", proxyArr[0]);
                            firefoxProfile.SetPreference("network.proxy.ssl_port", port);
                            firefoxProfile.SetPreference(ResourceStringLoader.ResolveString(2017479934), proxyArr[0]);
                            firefoxProfile.SetPreference(ResourceStringLoader.ResolveString(2017479894), port);
                            firefoxProfile.SetPreference("network.proxy.share_proxy_settings", ResourceStringLoader.ResolveString(2017481493));
                        }
                    }


                    // A value with "|AND|" aborts with a message. Otherwise "host:port" goes to
                    // the two resolved preference names.
                    if (proxy.Contains("AUTHENTICATION_")) {
                        proxy = proxy.Replace("AUTHENTICATION_", string.Empty);
                        if (proxy.Contains("|AND|")) {
                            MessageBox.Show("- Authentication dont implement\n" +
                                            "- You must setting Proxy with folow format: \n" +
                                            " + Username:Password");
                            return;
                        } else {
                            var arr = proxy.Split(':');
                            var port = Convert.ToInt32(arr[1]);
                            firefoxProfile.SetPreference(ResourceStringLoader.ResolveString(2017481656), arr[0]);
                            firefoxProfile.SetPreference(ResourceStringLoader.ResolveString(2017481618), port);
                            firefoxProfile.SetPreference("network.proxy.share_proxy_settings", ResourceStringLoader.ResolveString(2017481493));
                        }
                    }

                    // SOCKS5 is not supported here; it shows a message and starts no driver.
                    if (proxy.Contains("SOCKS5_")) {
                        MessageBox.Show("This driver dont support options");
                        return;
                    }
                }


                service.HideCommandPromptWindow = true;
                service.SuppressInitialDiagnosticInformation = true;
                firefoxOptions.Profile = firefoxProfile;
                // Marks the profile for deletion once the driver is done with it.
                firefoxOptions.Profile.DeleteAfterUse = true;
                // Same capability check as the Chromium branch, but the fallback and key come from
                // resolved strings and it reports code 3.
                lock (WebDriversLock) {
                    driver = new FirefoxDriver(service, firefoxOptions, new TimeSpan(0, 0, 300));
                    var capabilities = ((RemoteWebDriver)driver).Capabilities;
                    if ((capabilities.GetCapability(ResourceStringLoader.ResolveString(2017481669)) ?? ResourceStringLoader.ResolveString(2017481274)).ToString() != ResourceStringLoader.ResolveString(2017481274))
                        ErrorReporter.Report("Remote via driver", 3);
                }
                break;
            default:
                // A browser name matching the resolved string ends with a message. Any other
                // unknown name gets a default FirefoxDriver with none of the parsed options.
                if (browser == ResourceStringLoader.ResolveString(2017479679)) {
                    MessageBox.Show(ResourceStringLoader.ResolveString(2017480304));
                    return;
                }
                driver = new FirefoxDriver();
                break;
        }
        // These settings run for every branch that reaches this point, including remote Chrome.
        // For example, "SETWINDOWSIZE_1280,720" sets the window to 1280×720, using int.Parse on
        // both parts.
        var wdd = driver.Manage();
        foreach (var s in extensions) {
            if (s.StartsWith("SETWINDOWSIZE_")) {
                var arg = s.Replace("SETWINDOWSIZE_", string.Empty).Split(',');
                wdd.Window.Size = new Size(int.Parse(arg[0]), int.Parse(arg[1]));
            }

            if (s.StartsWith("MAXIMIZE_")) {
                wdd.Window.Maximize();
            }

            if (s.StartsWith("SETWINDOWPOSITION_") && browser != "Chromium") {
                var arg1 = s.Replace("SETWINDOWPOSITION_", string.Empty).Split(',');
                wdd.Window.Position = new Point(int.Parse(arg1[0]), int.Parse(arg1[1]));
            }

            // The number is in seconds, so "PAGELOADTIMEOUT_30" allows 30 seconds for a page load.
            if (s.StartsWith("PAGELOADTIMEOUT_")) {
                var arg2 = int.Parse(s.Replace("PAGELOADTIMEOUT_", string.Empty));
                wdd.Timeouts().PageLoad = TimeSpan.FromSeconds(arg2);
            }
        }
        // The driver is registered only after all settings succeed. Add throws ArgumentException
        // if another thread registered the same id in the meantime.
        lock (WebDriversLock) {
            webDriversInternal.Add(bid, driver);
        }
    }

    /// <summary>
    /// A missing id raises KeyNotFoundException, which is caught, and the driver under the last key
    /// in the dictionary's enumeration order is returned instead. With an empty registry, Last()
    /// throws InvalidOperationException from inside the catch.
    /// </summary>
    public static IWebDriver GetDriver(int bid) {
        lock (WebDriversLock) {
            try {
                return webDriversInternal[bid];
            } catch (Exception) {
                var latestKey = webDriversInternal.Keys.Last();
                return webDriversInternal[latestKey];
            }
        }
    }
    /// <summary>
    /// An unknown id is a no-op. If Quit throws, the entry is still removed, so a failed driver
    /// does not stay registered.
    /// </summary>
    public static void CloseDriver(int bid) {
        lock (WebDriversLock) {
            if (!webDriversInternal.ContainsKey(bid))
                return;
            try {
                webDriversInternal[bid].Quit();
                webDriversInternal.Remove(bid);
            } catch (Exception) {
                webDriversInternal.Remove(bid);
            }
        }
    }

    public static void CloseAllDrivers()
    {
        lock (WebDriversLock)
        {
            if (webDriversInternal.Any())
            {
                // Iterates a ToArray snapshot, because removing entries while enumerating the live
                // dictionary would throw.
                foreach (var key in webDriversInternal.ToArray())
                {
                    try
                    {
                        webDriversInternal[key.Key].Quit();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    try
                    {
                        webDriversInternal.Remove(key.Key);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
            // Logger state is cleared while the lock is still held, after every entry has been
            // attempted.
            ErrorLogger.ClearAll();
        }
    }

    /// <summary>
    /// Returns how many ids currently have a registered driver.
    /// </summary>
    public static int GetDriverCount() {
        return webDriversInternal.Count;
    }
}
