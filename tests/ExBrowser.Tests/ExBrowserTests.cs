using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using PluginHost;
using Xunit;

/// <summary>
/// Pages for the browser on a loopback port: a test page, a second page, a page that opens an
/// alert, a page that opens the second page in a new window, /echo, which answers with the
/// cookies, user agent, method and body it was sent, and /headers, which answers with its
/// content type and authorization.
/// </summary>
public sealed class PageServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    public readonly string Url;

    public PageServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // GetContext throws once Dispose closes the listener, which ends this thread.
            try { context = listener.GetContext(); } catch (Exception) { return; }
            HttpListenerRequest request = context.Request;
            string body;
            switch (request.Url.AbsolutePath)
            {
                case "/echo":
                    // A missing Cookie header or body adds nothing after its label.
                    body = "cookie=" + request.Headers["Cookie"] + ";ua=" + request.UserAgent + ";method=" + request.HttpMethod
                        + ";body=" + new StreamReader(request.InputStream).ReadToEnd();
                    break;
                case "/headers":
                    body = "type=" + request.ContentType + ";auth=" + request.Headers["Authorization"];
                    break;
                case "/opener.html":
                    body = "<html><head><title>Opener</title></head><body><script>window.open('/page2.html')</script></body></html>";
                    break;
                case "/alert.html":
                    body = "<html><head><title>Alert</title></head><body><script>alert('hi')</script></body></html>";
                    break;
                case "/page2.html":
                    body = "<html><head><title>Second</title></head><body><p>two</p></body></html>";
                    break;
                // Every other path, /page.html included, gets the test page.
                default:
                    body = "<html><head><title>Test page</title></head><body><h1>Hello</h1>"
                        + "<table><tr><th>h1</th><th>h2</th></tr><tr><td><b>a</b></td><td>b</td></tr></table></body></html>";
                    break;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "text/html";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}

/// <summary>A host with the plug-in whose script thread has headless Chromium on the test page.</summary>
public sealed class BrowserFixture : IDisposable
{
    public readonly PageServer Server = new PageServer();
    /// <summary>
    /// One host and one browser serve every test in the class. Tests that move elsewhere start
    /// again on /page.html before they end.
    /// </summary>
    public readonly Host Host = ExBrowserTests.NewHost();
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "exbrowser-tests-" + Guid.NewGuid().ToString("N"));

    public BrowserFixture()
    {
        Directory.CreateDirectory(Folder);
        Start("/page.html");
    }

    /// <summary>Starts the thread's browser anew on a page, as a script does.</summary>
    public void Start(string page)
    {
        string token = Host.Run("Open Browser|Browser Type=Chromium|Url=" + Server.Url + page);
        Assert.Equal("<Browser:Chromium><Address:" + Server.Url + page + ">", token);
        // A null result means the browser started.
        Assert.Null(Host.Run("Start Browser|Browser=" + token + "|Options=BROWSEREXECUTABLELOCATION_" + ExBrowserTests.Launcher));
    }

    public string File(string name) => Path.Combine(Folder, name);

    public void Dispose()
    {
        // The browser is closed before the server it was showing goes away.
        Host.Run("2017481762");
        Server.Dispose();
        Directory.Delete(Folder, true);
    }
}

/// <summary>The jobs that need a browser, run from the host as script lines on one browser.</summary>
public sealed class ExBrowserTests : IClassFixture<BrowserFixture>
{
    public static readonly Assembly Plugin = Assembly.Load("ExBrowser");

    /// <summary>001_ExBrowser/chromium-headless: Debian's Chromium, headless, as root may run it.</summary>
    public static readonly string Launcher = FindLauncher();

    private readonly BrowserFixture browser;
    private readonly Host host;

    public ExBrowserTests(BrowserFixture browser)
    {
        this.browser = browser;
        host = browser.Host;
    }

    public static Host NewHost() => new Host(Plugin) { Output = TextWriter.Null };

    private static string FindLauncher()
    {
        DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        // Projects.slnx has to sit in the base directory or in a folder above it.
        while (!File.Exists(Path.Combine(folder.FullName, "Projects.slnx")))
            folder = folder.Parent;
        return Path.Combine(folder.FullName, "001_ExBrowser", "chromium-headless");
    }

    private string SavedCookies()
    {
        string file = browser.File("saved.json");
        // A null result means the file was written.
        Assert.Null(host.Run("2017489049|2017488895=" + file));
        return File.ReadAllText(file);
    }

    private string Log() => host.Run("2017490489");

    [Fact]
    public void StartBrowserOpensTheTokensAddressAndTheVersionIsRead()
    {
        Assert.Matches(@"^\d+\.\d+", host.Run("Get ChromeDriver Version"));
        string source = browser.File("source.html");
        Assert.Null(host.Run("2017482330|2017482366=" + source));
        Assert.Contains("<title>Test page</title>", File.ReadAllText(source));
    }

    [Fact]
    public void CookiesAreAddedSavedClearedAndImportedFromTheSavedFile()
    {
        // The cookies are cleared first because the browser is shared and other tests leave
        // cookies behind.
        host.Run("2017489321");
        host.Run("Add Cookie|Name=flavour|Value=oat");
        host.Run("CreateCookie|Name and Value=jar=full|Options=max_age=3600");
        string saved = SavedCookies();
        Assert.Contains("\"flavour=oat; path=/; domain=127.0.0.1\"", saved);
        Assert.Matches(@"""jar=full; expires=\w{3} \d\d/\d\d/\d{4} \d\d:\d\d:\d\d UTC; path=/; domain=127\.0\.0\.1""", saved);
        File.WriteAllText(browser.File("cookies.json"), saved);
        host.Run("2017489321");
        Assert.Equal("[]", SavedCookies());
        host.Run("Import Cookies From File|File Path=" + browser.File("cookies.json"));
        // An import of the saved file reproduces the saved list exactly.
        Assert.Equal(saved, SavedCookies());
    }

    [Fact]
    public void ImportFromAMissingFileFailsAndAddsNothing()
    {
        host.Run("2017489321");
        Assert.Contains("missing.json", host.Run("Import Cookies From File|File Path=" + browser.File("missing.json")));
        Assert.Equal("[]", SavedCookies());
    }

    [Fact]
    public void CreateCookieByScriptIsSentByTheHttpFunctionsWithTheBrowsersCookies()
    {
        host.Run("2017489321");
        host.Run("CreateCookie|Name and Value=jar=full|Options=path=/|max_age=3600");
        Assert.Contains("jar=full", SavedCookies());
        string echo = host.Run("Get Http Content|Url=" + browser.Server.Url + "/echo|User Agent=agent|Request Method=Post|Payload=p=1|Follow Redirects=");
        // The cookie set in the browser goes with the HTTP function's request, and the method is
        // sent upper-case.
        Assert.Equal("cookie=jar=full;ua=agent;method=POST;body=p=1", echo);
        echo = host.Run("GetPageSourceWith|URL=" + browser.Server.Url + "/echo|Headers=");
        // Without a user agent of its own, this function sends the browser's.
        Assert.StartsWith("cookie=jar=full;ua=Mozilla/", echo);
        Assert.Contains("HeadlessChrome", echo);
    }

    [Fact]
    public void CreateCookieWithoutMaxAgeOrWithThreeOptionsKeepsTheCookie()
    {
        host.Run("2017489321");
        host.Run("CreateCookie|Name and Value=jar=full|Options=path=/");
        host.Run("CreateCookie|Name and Value=box=big|Options=path=/|domain=127.0.0.1|max_age=3600");
        string saved = SavedCookies();
        Assert.Contains("\"jar=full; path=/; domain=127.0.0.1\"", saved);
        Assert.Contains("\"box=big; expires=", saved);
    }

    [Fact]
    public void HttpContentSendsAContentTypeEntryAndBasicAuthentication()
    {
        string echo = host.Run("Get Http Content|Url=" + browser.Server.Url + "/headers|User Agent=|Request Method=Post|Content Type="
            + "|Headers=content-type:text/plain;Authentication:user:pw|Payload=p=1|Follow Redirects=");
        // The content-type entry sets the content type. Authentication:user:pw is sent as Basic
        // with the Base64 of "user:pw".
        Assert.Equal("type=text/plain;auth=Basic dXNlcjpwdw==", echo);
    }

    [Fact]
    public void ACredentialedProxyGoesIntoTheProxyExtensionAsHostAndPort()
    {
        // A unique user name ties the extension read below to this run.
        string user = Guid.NewGuid().ToString("N"), address = browser.Server.Url.Replace("http://", "");
        string token = host.Run("Open Browser|Browser Type=Chromium|Url=" + browser.Server.Url + "/page.html");
        host.Run("Start Browser|Browser=" + token + "|Options=BROWSEREXECUTABLELOCATION_" + Launcher + "|Proxy=PROXY_" + user + ":pw|AND|" + address);
        // The proxy extension is written to the temp folder as a zip, and the newest one there is
        // taken.
        string zip = new DirectoryInfo(Path.GetTempPath()).GetFiles("*.zip").OrderBy(f => f.LastWriteTimeUtc).Last().FullName, script;
        using (ZipArchive archive = ZipFile.OpenRead(zip))
        using (StreamReader reader = new StreamReader(archive.GetEntry("background.js").Open()))
            script = reader.ReadToEnd();
        File.Delete(zip);
        // Starts again without the proxy so later tests get a direct browser.
        browser.Start("/page.html");
        Assert.Contains("username: '" + user + "'", script);
        Assert.Contains("host: '127.0.0.1', port: parseInt('" + address.Split(':')[1] + "')", script);
    }

    [Fact]
    public void PageScreenshotAndCroppedRegionAreSavedAsPng()
    {
        string page = browser.File("page.png"), part = browser.File("part.png");
        host.Run("2017488530|2017488895=" + page + "|2017488443=2017488405");
        // A 100 by 50 region from the top-left corner.
        host.Run("2017488185|2017488592=0|2017488600=0|2017488576=100|2017488588=50|2017488895=" + part + "|2017488443=2017488405");
        using (var image = new System.Drawing.Bitmap(page))
            Assert.True(image.Width > 100);
        using (var image = new System.Drawing.Bitmap(part))
            Assert.Equal(new System.Drawing.Size(100, 50), image.Size);
    }

    [Fact]
    public void ACropPastThePageIsLoggedAndSavesNothing()
    {
        string part = browser.File("outside.png");
        // A width far past the page.
        host.Run("2017488185|2017488592=0|2017488600=0|2017488576=100000|2017488588=50|2017488895=" + part + "|2017488443=2017488405");
        Assert.False(File.Exists(part));
        Assert.Contains("2017488129", Log());
    }

    [Fact]
    public void TableRowsAndCellsBecomeAHostTableAsTextOrMarkup()
    {
        host.Run("TableGetContent|XPath=/html/body/table|Result=t|Direction=vertical");
        Assert.Equal(new[,] { { "h1", "h2" }, { "a", "b" } }, host.Tables["t"]);
        host.Run("TableGetContent|XPath=//table|Result=m|Direction=horizontal");
        Assert.Equal("<b>a</b>", host.Tables["m"][1, 0]);
        host.Run("TableGetContent|XPath=/html/body/nothing|Result=n|Direction=vertical");
        // A path with no element leaves no table, and the failure is logged.
        Assert.False(host.Tables.ContainsKey("n"));
        Assert.Contains("Element not found", Log());
    }

    [Fact]
    public void WindowsAreOpenedSwitchedAndFoundByTitle()
    {
        string source = browser.File("window.html");
        host.Run("SwitchToLastWindow");
        host.Run("2017482330|2017482366=" + source);
        Assert.DoesNotContain("Test page", File.ReadAllText(source));
        int logged = Log().Length;
        host.Run("2017463121|2017463162=Test page|2017490265=5");
        // A title that is found logs nothing.
        Assert.Equal(logged, Log().Length);
        host.Run("2017463121|2017463162=No such title|2017490265=1");
        Assert.Contains("2017463224", Log());
        host.Run("2017481967");
        host.Run("2017482330|2017482366=" + source);
        Assert.DoesNotContain("Test page", File.ReadAllText(source));
        host.Run("Swap Frames");
        host.Run("CloseCurrentWindow");
        // Starts again so later tests have the test page in a single window.
        browser.Start("/page.html");
    }

    [Fact]
    public void AWaitForAMissingTitleLeavesFocusOnTheWindowItStartedIn()
    {
        string source = browser.File("opener.html");
        browser.Start("/opener.html");
        // The opened page's window exists, but the source read afterwards is still the opener's.
        host.Run("2017463121|2017463162=No such title|2017490265=1");
        host.Run("2017482330|2017482366=" + source);
        browser.Start("/page.html");
        Assert.Contains("<title>Opener</title>", File.ReadAllText(source));
    }

    [Fact]
    public void CloseCurrentWindowClosesItAndGoesToTheWindowLeft()
    {
        string source = browser.File("left.html");
        browser.Start("/opener.html");
        host.Run("CloseCurrentWindow");
        host.Run("2017482330|2017482366=" + source);
        browser.Start("/page.html");
        // Closing the opener leaves the window it opened current.
        Assert.Contains("<title>Second</title>", File.ReadAllText(source));
    }

    [Fact]
    public void HoverFindsItsElementByPathAndAMissingElementIsLoggedOrReported()
    {
        Assert.Null(host.Run("NavigateOrHoverToFocused|action=HoverOverFocued|xpath=//h1"));
        // A missing element comes back as the result rather than a null.
        Assert.Contains("no such element", host.Run("NavigateOrHoverToFocused|action=HoverOverFocued|xpath=//p"));
    }

    [Fact]
    public void AlertIsDismissedAndAMissingAlertIsLogged()
    {
        browser.Start("/alert.html");
        host.Run("2017481875");
        // Dismissing an open alert logs nothing. A second dismiss has no alert and logs.
        Assert.Equal("[]", Log());
        host.Run("2017481875");
        Assert.Contains("2017481970", Log());
        browser.Start("/page.html");
    }

    [Fact]
    public void BackGoesToThePreviousPage()
    {
        string source = browser.File("back.html");
        browser.Start("/page2.html");
        host.Run("浏览器返回");
        host.Run("2017482330|2017482366=" + source);
        Assert.DoesNotContain("Second", File.ReadAllText(source));
        browser.Start("/page.html");
    }

    [Fact]
    public void ClosingTheThreadsBrowserOrAllBrowsersLeavesTheThreadWithNone()
    {
        host.Run("2017481762");
        // With no browser on the thread, the version is empty.
        Assert.Equal("", host.Run("Get ChromeDriver Version"));
        browser.Start("/page.html");
        host.Run("2017482220|2017482135=2017482211");
        Assert.Equal("", host.Run("Get ChromeDriver Version"));
        browser.Start("/page.html");
    }
}

/// <summary>
/// A Chromium of its own on a local page with two iframes, for WebDriverExtensions, which no job
/// calls: its attribute lookups are called directly.
/// </summary>
public sealed class AttributePageFixture : IDisposable
{
    /// <summary>
    /// A driver of its own, apart from the host's browser, because these calls take the driver
    /// directly.
    /// </summary>
    public readonly OpenQA.Selenium.Chrome.ChromeDriver Driver;
    public readonly string Page = Path.Combine(Path.GetTempPath(), "exbrowser-attributes-" + Guid.NewGuid().ToString("N") + ".html");

    public AttributePageFixture()
    {
        File.WriteAllText(Page, "<html><body><p>plain</p><i class='k2'>it</i><b id='x' class='k' name='n'>bold</b>"
            + "<iframe srcdoc='&lt;s&gt;text&lt;/s&gt;'></iframe>"
            + "<iframe srcdoc='&lt;b id=&quot;y&quot; class=&quot;k&quot;&gt;b2&lt;/b&gt;&lt;u id=&quot;z&quot;&gt;u&lt;/u&gt;'></iframe></body></html>");
        var options = new OpenQA.Selenium.Chrome.ChromeOptions { BinaryLocation = ExBrowserTests.Launcher };
        Driver = new OpenQA.Selenium.Chrome.ChromeDriver(OpenQA.Selenium.Chrome.ChromeDriverService.CreateDefaultService(), options);
    }

    public void Dispose()
    {
        Driver.Quit();
        File.Delete(Page);
    }
}

public sealed class WebDriverExtensionsTests : IClassFixture<AttributePageFixture>
{
    private readonly AttributePageFixture page;

    public WebDriverExtensionsTests(AttributePageFixture page)
    {
        this.page = page;
        // The constructor runs for each test, so every test starts from a freshly loaded page.
        page.Driver.Url = new Uri(page.Page).AbsoluteUri;
    }

    /// <summary>WebDriverExtensions.GetAttributeValues: the values of selector on what attribute finds.</summary>
    private string Values(string attribute, string selector)
    {
        try
        {
            object values = ExBrowserTests.Plugin.GetType("WebDriverExtensions").GetMethod("GetAttributeValues")
                .Invoke(null, new object[] { page.Driver, attribute, selector });
            return string.Join(",", (System.Collections.Generic.List<string>)values);
        }
        catch (TargetInvocationException e)
        {
            // A failure comes back as the exception's type name, so tests can assert on it.
            return e.InnerException.GetType().Name;
        }
    }

    [Fact]
    public void PrefixedXPathFormsReadTheAttributeOfTheirElements()
    {
        Assert.Equal("x,y", Values("xpath://b", "id"));
        Assert.Equal("x", Values("inner://b", "id"));
        Assert.Equal("x,y", Values("innerxpath://b", "id"));
        Assert.Equal("x,y", Values("innerhtml|xpath://b", "id"));
    }

    [Fact]
    public void SlashDelimitedFormsMatchByValueTagOrPattern()
    {
        Assert.Equal("k", Values("/id/exact/x/", "class"));
        Assert.Equal("x,y", Values("/class/exact/k/", "id"));
        Assert.Equal("x", Values("/tag/xpath/b$/", "id"));
        Assert.Equal("x", Values("/tag/regex/b$/", "id"));
        // The i element, which has attributes but no name, comes before the match.
        Assert.Equal("k", Values("/name/xpath/n/", "class"));
    }

    [Fact]
    public void AFrameWhoseSearchThrowsLosesOnlyItsOwnValues()
    {
        // In the first iframe the path selects a text node, which the driver refuses.
        Assert.Equal("z", Values("xpath://s/text()|//u", "id"));
    }
}
