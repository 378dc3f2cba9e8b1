using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CefSharp;
using ElveDex;
using ElveDexClient;
using ProcessMessaging;
using Xunit;

/// <summary>ElveDex run as its host runs it: a process fed commands in its framing.</summary>
public class ElveDexTests
{
    /// <summary>
    /// The text up to replacedByJQuery(window); is taken out for jQuery. Pages then get jQuery and
    /// fromStartScript, but never replacedByJQuery. A start script without that end starts no view.
    /// </summary>
    const string StartScript = "replacedByJQuery(window);var fromStartScript = 'kept';";
    /// <summary>
    /// A fresh folder per run keeps an earlier run's log out of Log().
    /// </summary>
    static readonly string LogDirectory = Path.Combine(Path.GetTempPath(), "elvedex-tests-" + Guid.NewGuid().ToString("N"));
    static readonly string Page = "<!DOCTYPE html><html><head><title>Test page</title></head><body style='margin:0;background:#c00'>"
        + "<script>document.cookie = 'flavour=oatmeal; path=/';</script>"
        + "<input autofocus onkeydown='document.title = event.shiftKey + event.key'><div style='height:1500px' onclick='document.title = \"clicked\"'></div></body></html>";
    static readonly HttpListener Server = new HttpListener();
    static readonly string Url;
    static NameValueCollection lastHeaders;

    static ElveDexTests()
    {
        // ElveDex logs into its host's folder under <application data> when that folder is there.
        Directory.CreateDirectory(Path.Combine(LogDirectory, "UBot Studio"));
        // On Linux .NET takes application data from XDG_CONFIG_HOME. The ElveDex process inherits
        // it, so it has to be set before any Session starts.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", LogDirectory);
        // Port 0 makes the system pick a free port. It is released at once so HttpListener can
        // take it.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Url = "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        Server.Prefixes.Add(Url);
        Server.Start();
        Server.BeginGetContext(Serve, null);
    }

    static void Serve(IAsyncResult result)
    {
        var context = Server.EndGetContext(result);
        // The next request is accepted before this one is answered, so requests that overlap are
        // all served.
        Server.BeginGetContext(Serve, null);
        // Only the root path gets the page and records its headers. Other requests the browser
        // makes get an empty body and leave lastHeaders as the navigation sent them.
        byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/" ? Page : "");
        if (context.Request.Url.AbsolutePath == "/")
            lastHeaders = context.Request.Headers;
        context.Response.ContentType = "text/html";
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    static string Log() => File.ReadAllText(Path.Combine(LogDirectory, "UBot Studio", "cef_browser_log.txt"));

    sealed class Session : IDisposable
    {
        public readonly Client Client = new Client(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElveDex.exe"));

        public Session(bool start = true)
        {
            if (start)
            {
                Start(StartScript);
                // The first view is numbered 0.
                Assert.Equal(new[] { "0" }, Expect("ready").Parameters);
            }
        }

        public void Start(string script) => Send("start", script, "agent", "false", "0", "Arial", "none", "auto", "0", "false");

        public void Send(string name, params string[] parameters) => Client.Send(new Command(name, parameters));

        public Command Expect(string name)
        {
            Command reply;
            // Replies with other names are read and dropped. Each wait allows 60 seconds, and the
            // loop ends with a throw once nothing arrives.
            while (Client.Replies.TryTake(out reply, TimeSpan.FromSeconds(60)))
                if (reply.Name == name)
                    return reply;
            throw new Xunit.Sdk.XunitException("no reply " + name);
        }

        /// <summary>Runs script in a view that reports back through the page's bound object.</summary>
        public string[] Ask(string values, string view = "0")
        {
            Send("execute_javascript", view, "boundObject.sendBrowserMessage('answer', [" + values + "])");
            // The first parameter of an answer is the number of the view that sent it (see the
            // removal test), so only the page's values are returned.
            return Expect("answer").Parameters.Skip(1).ToArray();
        }

        public void Navigate(string view = "0")
        {
            Send("navigate", view, Url);
            Expect("dom_became_ready");
        }

        public void Dispose()
        {
            // The kill test has already stopped the process, and a send to it would fail.
            if (!Client.Process.HasExited)
                Send("kill");
            Client.Dispose();
        }
    }

    [Fact]
    public void StartOpensViewZeroAndAddWebviewTheNext()
    {
        using (var session = new Session())
        {
            session.Send("add_webview");
            Assert.Equal(new[] { "1" }, session.Expect("ready").Parameters);
        }
    }

    [Fact]
    public void RemovingAViewLeavesTheLaterViewsTheirNumbers()
    {
        using (var session = new Session())
        {
            session.Send("add_webview");
            session.Expect("ready");
            session.Send("add_webview");
            Assert.Equal(new[] { "2" }, session.Expect("ready").Parameters);
            session.Send("remove_webview", "1");
            session.Send("add_webview");
            // Numbers are not reused: after view 1 is removed, the next view is 3, not 1.
            Assert.Equal(new[] { "3" }, session.Expect("ready").Parameters);
            session.Send("execute_javascript", "2", "boundObject.sendBrowserMessage('answer', [])");
            // An answer with no values still carries the view's number.
            Assert.Equal(new[] { "2" }, session.Expect("answer").Parameters);
        }
    }

    [Fact]
    public void PagesGetJQueryAndTheStartScriptInPlaceOfItsHead()
    {
        using (var session = new Session())
        {
            session.Navigate();
            Assert.Equal(new[] { "Test page", "function", "kept", "undefined" },
                session.Ask("document.title, typeof jQuery, fromStartScript, typeof replacedByJQuery"));
            session.Send("refresh", "0");
            session.Expect("dom_became_ready");
            Assert.Equal(new[] { "function" }, session.Ask("typeof jQuery"));
        }
    }

    [Fact]
    public void PagesReadTheirOwnSiteButNotOthers()
    {
        const string read = "(function () { var x = new XMLHttpRequest(); try { x.open('GET', '{0}', false); x.send(); return 'read'; } catch (e) { return 'refused'; } })()";
        using (var session = new Session())
        {
            session.Navigate();
            Assert.Equal(new[] { "read" }, session.Ask(read.Replace("{0}", Url)));
            session.Send("load_html", "0", "<title>Another site</title>");
            session.Expect("dom_became_ready");
            Assert.Equal(new[] { "refused" }, session.Ask(read.Replace("{0}", Url)));
        }
    }

    [Fact]
    public void KeysAndClicksReachThePage()
    {
        using (var session = new Session())
        {
            session.Navigate();
            session.Send("key_down", "0", "16");
            session.Send("key_down", "0", "65");
            // Shift (16) is still held when A (65) goes down, so the page sees "true" followed by
            // "A".
            Assert.Equal(new[] { "trueA" }, session.Ask("document.title"));
            session.Send("key_up", "0", "65");
            session.Send("key_up", "0", "16");
            session.Send("key_press", "0", "98");
            Assert.Equal(new[] { "b" }, session.Ask("document.querySelector('input').value"));
            // Fractional coordinates are accepted.
            session.Send("mouse_move", "0", "20.4", "100");
            session.Send("mouse_down", "0");
            session.Send("mouse_up", "0");
            Assert.Equal(new[] { "clicked" }, session.Ask("document.title"));
        }
    }

    [Fact]
    public void GetCookiesListsThePagesCookieUntilTheyAreCleared()
    {
        using (var session = new Session())
        {
            session.Navigate();
            session.Send("get_cookies", "0");
            // Each cookie is listed as "name=value; ", separator included. With none, the list is
            // an empty string.
            Assert.Equal(new[] { "flavour=oatmeal; " }, session.Expect("cookies_received").Parameters);
            session.Send("clear_cookies", "0");
            session.Send("get_cookies", "0");
            Assert.Equal(new[] { "" }, session.Expect("cookies_received").Parameters);
        }
    }

    [Fact]
    public void FullBrowserImageHoldsTheWholePageThenTheViewGetsItsSizeBack()
    {
        using (var session = new Session())
        {
            session.Send("resize", "0", "400", "300");
            session.Navigate();
            session.Send("get_full_browser_image", "0");
            var image = session.Expect("image_received");
            int width = int.Parse(image.Parameters[1]), height = int.Parse(image.Parameters[2]);
            // The page is 1500 pixels high while the view is 300, so the image holds the whole
            // page, not the view.
            Assert.InRange(height, 1500, 1700);
            // Four bytes per pixel.
            Assert.Equal(width * height * 4, image.Data.Length);
            // The last pixel is the #c00 background, in blue, green, red, alpha order.
            Assert.Equal(new byte[] { 0, 0, 0xcc, 0xff }, image.Data.Skip(image.Data.Length - 4).ToArray());
            var view = session.Expect("view_changed");
            // The first parameter is the view number. The size after it is the one set by resize,
            // restored after the capture.
            Assert.Equal(new[] { "400", "300" }, view.Parameters.Skip(1).Take(2).ToArray());
        }
    }

    [Fact]
    public void FullBrowserImageOfAHiddenViewStillAnswers()
    {
        using (var session = new Session())
        {
            session.Navigate();
            session.Send("set_visible", "0", "false");
            session.Send("get_full_browser_image", "0");
            session.Expect("image_received");
        }
    }

    [Fact]
    public void SetVisibleHidesThePageUntilItIsShownAgain()
    {
        using (var session = new Session())
        {
            session.Navigate();
            session.Send("set_visible", "0", "false");
            Assert.Equal(new[] { "hidden" }, session.Ask("document.visibilityState"));
            session.Send("set_visible", "0", "true");
            Assert.Equal(new[] { "visible" }, session.Ask("document.visibilityState"));
        }
    }

    [Fact]
    public void HeadersAndReferrerGoWithTheRequestUntilReset()
    {
        using (var session = new Session())
        {
            session.Send("set_header", "0", "X-Probe", "42");
            session.Send("set_referrer", "0", "http://referrer.test/page");
            session.Navigate();
            Assert.Equal("42", lastHeaders["X-Probe"]);
            Assert.Equal("http://referrer.test/page", lastHeaders["Referer"]);
            // A replacement Referer without a scheme is taken as http.
            session.Send("set_referrer", "0", "");
            session.Send("set_header", "0", "Referer", "from.test/");
            session.Navigate();
            Assert.Equal("http://from.test/", lastHeaders["Referer"]);
            session.Send("reset_headers", "0");
            session.Navigate();
            Assert.Null(lastHeaders["X-Probe"]);
        }
    }

    [Fact]
    public void KillEndsTheProgramAndItsReplies()
    {
        using (var session = new Session())
        {
            session.Send("kill");
            Assert.True(session.Client.Process.WaitForExit(20000));
        }
    }

    [Fact]
    public void UnknownCommandIsLoggedAndTheSessionGoesOn()
    {
        using (var session = new Session())
        {
            session.Send("no_such_command", "0");
            session.Send("add_webview");
            // view_changed replies can come first. The unknown command itself gets no reply, so
            // the next other reply is add_webview's.
            Assert.Equal("ready", session.Client.Replies.GetConsumingEnumerable().First(reply => reply.Name != "view_changed").Name);
            Assert.Contains("IN DEFAULT: UNIMPLEMENTED: no_such_command", Log());
        }
    }

    [Fact]
    public void StartWhoseScriptLacksTheJQueryEndStartsNothing()
    {
        using (var session = new Session(start: false))
        {
            // This start gets no ready, so the next ready comes from the second start and names
            // view 0.
            session.Start("var fromStartScript = 'no end';");
            session.Start(StartScript);
            Assert.Equal(new[] { "0" }, session.Expect("ready").Parameters);
            session.Navigate();
            Assert.Equal(new[] { "kept" }, session.Ask("fromStartScript"));
        }
    }

    [Fact]
    public void AFileChooserThePageScriptCannotDescribeIsCancelledSoTheNextGetsTheDownloadFile()
    {
        string file = typeof(ElveDexTests).Assembly.Location;
        using (var session = new Session())
        {
            session.Send("load_html", "0", "<input type='file' style='width:300px;height:100px'>");
            session.Expect("dom_became_ready");
            // The start script has no uscript.getCurrentElementInfo to tell the handler about the input.
            session.Send("mouse_move", "0", "50", "50");
            session.Send("mouse_down", "0");
            session.Send("mouse_up", "0");
            // A round trip through the page makes sure the cancelled chooser is handled before the
            // download file is set.
            session.Ask("1");
            session.Send("set_download_file", "0", file);
            session.Send("mouse_down", "0");
            session.Send("mouse_up", "0");
            // The view, the chosen file and an empty last parameter.
            Assert.Equal(new[] { "0", file, "" }, session.Expect("file_chooser_requested").Parameters);
        }
    }

    class AuthCallback : IAuthCallback
    {
        public string Username, Password;
        public bool IsDisposed => false;
        public void Continue(string username, string password) { Username = username; Password = password; }
        public void Dispose() { }
    }

    [Fact]
    public void ProxyCredentialsWithoutAPasswordLeaveItToTheWebsites()
    {
        // These are static, so the values set here stay for the rest of the process.
        CalveVoWebBrowser.ProxyUsername = "proxy user";
        CalveVoWebBrowser.ProxyPassword = "";
        CalveVoWebBrowser.WebsiteUsername = "site user";
        CalveVoWebBrowser.WebsitePassword = "site password";
        var callback = new AuthCallback();
        // The true argument marks this as a proxy challenge.
        new UbotRequestHandler(null).GetAuthCredentials(null, null, null, true, "proxy", 3128, "", "basic", callback);
        Assert.Equal(("site user", "site password"), (callback.Username, callback.Password));
        CalveVoWebBrowser.ProxyPassword = "proxy password";
        new UbotRequestHandler(null).GetAuthCredentials(null, null, null, true, "proxy", 3128, "", "basic", callback);
        Assert.Equal(("proxy user", "proxy password"), (callback.Username, callback.Password));
    }
}
