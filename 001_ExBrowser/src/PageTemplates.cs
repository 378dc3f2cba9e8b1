using System.Text;

/// <summary>
/// Scripts and files the browser is given: the proxy extension's background script and manifest,
/// with the placeholders that StartDriver fills in, and the helper script that names the two
/// elements a page script is handed.
/// </summary>
internal static class PageTemplates
{
    public static string GetProxyScript() =>
@"chrome.proxy.settings.set({
  value: { mode: 'fixed_servers', rules: { singleProxy: { scheme: 'http', host: '%proxy_host', port: parseInt('%proxy_port') }, bypassList: ['localhost'] } },
  scope: 'regular'
}, function () {});
chrome.webRequest.onAuthRequired.addListener(
  function () { return { authCredentials: { username: '%proxy_username', password: '%proxy_password' } }; },
  { urls: ['<all_urls>'] },
  ['blocking']);
";

    public static byte[] GetProxyManifest() => Encoding.UTF8.GetBytes(
@"{
  ""name"": ""Proxy"",
  ""version"": ""1.0.0"",
  ""manifest_version"": 2,
  ""permissions"": [""proxy"", ""tabs"", ""unlimitedStorage"", ""storage"", ""<all_urls>"", ""webRequest"", ""webRequestBlocking""],
  ""background"": { ""scripts"": [""background.js""] }
}
");

    public static string GetHelperScript() => "var webElementToMove = arguments[0]; var webElementTargetParent = arguments[1];";
}
