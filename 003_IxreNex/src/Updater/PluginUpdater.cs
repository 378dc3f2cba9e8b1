/*
 * Talks to a licensing web endpoint and keeps this install's license and update state. The
 * constructor fills shared static identity values: a generated client id, the app name from the
 * given assembly, a version string taken from a file under ApplicationData, and the path of a
 * local license file. It also normalizes the request URL. CheckForUpdates sends a multipart POST
 * through SendActionRequest and PostRequest, and retries until the JSON reply parses. It then
 * copies the first record into the instance properties and, depending on the package hash, deletes
 * the license file and presses the main window's update button through UI automation on the WPF
 * dispatcher. LoadLicenseKey supplies the key for each request, either decrypting the license file
 * or prompting the user and storing the encrypted answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.VisualBasic;
using Microsoft.Win32;

namespace Updater
{
    /// <summary>
    /// Instance fields hold what the last response carried. The static fields are shared by every
    /// instance and are overwritten by each constructor call, so the last one constructed decides
    /// the identity sent by all of them.
    /// </summary>
    internal class PluginUpdater
    {
        private string requestUrl;
        private string latestVersion;
        private string packageHash;
        private string message;
        private string productKey;
        private string name;
        private string changelog;
        private string installPath;
        private string packageFileName;
        private string downloadLink;
        private string expiryDate;
        private string extraInfo;
        private string title;
        private string statusText;
        private string currentVersion;
        /// <summary>
        /// When the response has this key, the value is set through `as string[]`, so a value of
        /// any other type leaves null here. When the key is absent, this becomes a one-element
        /// array holding "".
        /// </summary>
        private string[] excludedFiles;
        private string checksum;
        private string signature;
        /// <summary>
        /// The static fields below are written only by the constructor. They are read when building
        /// each request's form fields and the license file path.
        /// </summary>
        private static string appName;
        private static string installFolder;
        private static string updateFilePath;
        private static string userAgent;
        private static string clientToken;
        private WoocommerceAction action;
        /// <summary>
        /// Holds raw responses, attempt indexes and exceptions, appended across the retries of one
        /// CheckForUpdates call and reset at its start.
        /// </summary>
        private object responseLog;
        /// <summary>
        /// Holds -1 from the static constructor. As the insert-after handle of SetWindowPos, Win32
        /// treats -1 as HWND_TOPMOST.
        /// </summary>
        private static readonly IntPtr HwndTopmost;

        /// <summary>
        /// Used only to find the license prompt by its exact window title. The class argument is
        /// passed as null so any class matches.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        private static extern IntPtr FindWindow(string p0, string p1);

        /// <summary>
        /// CenterInputWindow calls this with flags 67, which is 0x40 + 0x02 + 0x01: show the
        /// window, keep its position and keep its size. Only the z-order changes.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPos(
          IntPtr p0,
          IntPtr p1,
          int p2,
          int p3,
          int p4,
          int p5,
          uint p6);

        /// <summary>
        /// Plain get/set pairs with no validation. CheckForUpdates fills them from the parsed
        /// response, and they keep old values whenever a response lacks the containing object.
        /// </summary>
        public string GetRequestUrl() => this.requestUrl;

        public void SetRequestUrl(string a) => this.requestUrl = a;

        public string GetLatestVersion() => this.latestVersion;

        public void SetLatestVersion(string a) => this.latestVersion = a;

        public string GetPackageHash() => this.packageHash;

        public void SetPackageHash(string a) => this.packageHash = a;

        /// <summary>
        /// Empty when the response's message key holds a nested object or is absent. It holds that
        /// value's text only when the value is not an object.
        /// </summary>
        public string Message
        {
            get => this.message;
            set => this.message = value;
        }

        public string GetProductKey() => this.productKey;

        public void SetProductKey(string a) => this.productKey = a;

        public string Name
        {
            get => this.name;
            set => this.name = value;
        }

        public string GetChangelog() => this.changelog;

        public void SetChangelog(string a) => this.changelog = a;

        public string GetInstallPath() => this.installPath;

        public void SetInstallPath(string a) => this.installPath = a;

        public string GetPackageFileName() => this.packageFileName;

        public void SetPackageFileName(string a) => this.packageFileName = a;

        public string GetDownloadLink() => this.downloadLink;

        public void SetDownloadLink(string a) => this.downloadLink = a;

        public string GetExpiryDate() => this.expiryDate;

        public void SetExpiryDate(string a) => this.expiryDate = a;

        public string GetExtraInfo() => this.extraInfo;

        public void SetExtraInfo(string a) => this.extraInfo = a;

        public string GetTitle() => this.title;

        public void SetTitle(string a) => this.title = a;

        public string GetStatusText() => this.statusText;

        public void SetStatusText(string a) => this.statusText = a;

        public string GetCurrentVersion() => this.currentVersion;

        public void SetCurrentVersion(string a) => this.currentVersion = a;

        public string[] GetExcludedFiles() => this.excludedFiles;

        public void SetExcludedFiles(string[] a) => this.excludedFiles = a;

        public string GetChecksum() => this.checksum;

        public void SetChecksum(string a) => this.checksum = a;

        public string GetSignature() => this.signature;

        public void SetSignature(string a) => this.signature = a;

        /// <summary>
        /// The static setters take object and cast to string, so a non-string argument throws
        /// InvalidCastException, while null is stored as is.
        /// </summary>
        public static string GetAppName() => PluginUpdater.appName;

        public static void SetAppName(object a) => PluginUpdater.appName = (string)a;

        public static string GetInstallFolder() => PluginUpdater.installFolder;

        public static void SetInstallFolder(object a) => PluginUpdater.installFolder = (string)a;

        public static string GetUpdateFilePathValue() => PluginUpdater.updateFilePath;

        public static void SetUpdateFilePathValue(object a) => PluginUpdater.updateFilePath = (string)a;

        public static string GetUserAgentValue() => PluginUpdater.userAgent;

        public static void SetUserAgentValue(object a) => PluginUpdater.userAgent = (string)a;

        public static string GetClientTokenValue() => PluginUpdater.clientToken;

        public static void SetClientTokenValue(object a) => PluginUpdater.clientToken = (string)a;

        public WoocommerceAction GetAction() => this.action;

        public void SetAction(WoocommerceAction a) => this.action = a;

        public PluginUpdater(string a, Assembly b)
        {
            // Starts the log at an empty string before any check runs.
            this.responseLog = (object)"";
            // A fresh client id is generated on every construction and replaces the value all
            // instances send as the user-agent form field.
            PluginUpdater.SetAppUserAgent(new ClientIdGenerator().Generate());
            // The app name is the assembly's simple name with its last extension stripped. For
            // example, "Foo.Bar" becomes "Foo" through GetFileNameWithoutExtension.
            PluginUpdater.StoreAppName(PluginUpdater.GetFileStem(PluginUpdater.GetAssemblyNameText(PluginUpdater.GetAssemblyName((object)b))));
            // Builds a path from four parts: the ApplicationData folder, a table string, the app
            // name and another table string. This path is both the versioned file and the base of
            // the license file name.
            string str = (string)PluginUpdater.ConcatFourStrings(PluginUpdater.GetSpecialFolderPath(Environment.SpecialFolder.ApplicationData), PluginUpdater.GetLocalizedString(0), PluginUpdater.GetAppNameValue(), PluginUpdater.GetLocalizedString(46));
            // The license file path is the same path with its extension swapped. LoadLicenseKey
            // reads and writes this file, and CheckForUpdates tests for it and deletes it.
            PluginUpdater.SetUpdateFilePath(PluginUpdater.ChangeFileExtension(str, PluginUpdater.GetLocalizedString(2562)));
            object m;
            // ProductVersion is preferred and FileVersion is used only when ProductVersion equals
            // "". A null ProductVersion differs from "", so null is kept. GetVersionInfo throws
            // FileNotFoundException if the file is absent, which aborts construction.
            if (PluginUpdater.StringsDiffer(PluginUpdater.GetProductVersion(PluginUpdater.GetVersionInfo(str)), ""))
                m = PluginUpdater.GetProductVersion(PluginUpdater.GetVersionInfo(str));
            else
                m = PluginUpdater.GetFileVersion(PluginUpdater.GetVersionInfo(str));
            // This version string is sent as the client token field of every request.
            PluginUpdater.SetClientToken(m);
            // Appends the suffix only when the URL lacks it, so a URL that already ends with it is
            // stored unchanged. EndsWith(string) compares culture-sensitively.
            if (!PluginUpdater.EndsWithText(a, PluginUpdater.GetLocalizedString(2574)))
                a = (string)PluginUpdater.ConcatStrings(a, PluginUpdater.GetLocalizedString(2574));
            this.SetRequestUrl(a);
        }

        /// <summary>
        /// Queues ClickUpdateButton on the application's UI dispatcher and returns at once; the
        /// click runs later on the UI thread. The delegate is created once and cached in
        /// UpdateButtonInvoker.ClickHandler. Errors while queuing, such as a missing
        /// Application.Current, are swallowed. Errors thrown later inside the click are not caught
        /// here.
        /// </summary>
        private void DispatchUpdateButtonClick()
        {
            try
            {
                PluginUpdater.BeginInvokeOnDispatcher(PluginUpdater.GetDispatcher(PluginUpdater.GetCurrentApplication()), (Delegate)(PluginUpdater.UpdateButtonInvoker.ClickHandler ?? (PluginUpdater.UpdateButtonInvoker.ClickHandler = new Action(PluginUpdater.UpdateButtonInvoker.Instance.ClickUpdateButton))), new object[0]);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sends the fields in b as multipart/form-data and returns the response body. Any failure
        /// after the body is written comes back as the exception's message text instead, so callers
        /// see one string either way. c is a delay in seconds before the response is read.
        /// </summary>
        public string PostRequest(string a, NameValueCollection b, int c = 0)
        {
            // These ServicePointManager settings are process-wide and affect every later request
            // made in the process, not just this one.
            PluginUpdater.SetUseNagleAlgorithm(false);
            PluginUpdater.SetDefaultConnectionLimit(4);
            PluginUpdater.SetExpect100Continue(false);
            PluginUpdater.SetCheckCertificateRevocation(false);
            // The boundary is a table prefix plus the current DateTime ticks, formatted with a
            // table format string, so it differs on each call.
            string boundary = (string)PluginUpdater.ConcatStrings(PluginUpdater.GetLocalizedString(2580), PluginUpdater.GetNow().Ticks.ToString((string)PluginUpdater.GetLocalizedString(2638)));
            // The encoded boundary line is written before each text field and after the last one.
            byte[] boundaryBytes = (byte[])PluginUpdater.GetEncodedBytes(PluginUpdater.GetAsciiEncoding(), PluginUpdater.FormatString(PluginUpdater.GetLocalizedString(2644), boundary));
            // The cast throws InvalidCastException for schemes that do not yield an
            // HttpWebRequest, and WebRequest.Create throws for malformed URLs. Both happen outside
            // the try below, so they reach the caller rather than being returned as text.
            HttpWebRequest o = (HttpWebRequest)PluginUpdater.CreateWebRequest((object)a);
            PluginUpdater.ClearHeaders(PluginUpdater.GetRequestHeaders((object)o));
            PluginUpdater.SetPreAuthenticate((object)o, true);
            PluginUpdater.SetAllowAutoRedirect((object)o, true);
            // The content type carries the boundary so the server can split the body into parts.
            PluginUpdater.SetContentType((object)o, PluginUpdater.ConcatStrings(PluginUpdater.GetLocalizedString(2666), boundary));
            PluginUpdater.SetHttpMethod((object)o, PluginUpdater.GetLocalizedString(2730));
            PluginUpdater.SetKeepAlive((object)o, false);
            PluginUpdater.SetCredentials((object)o, PluginUpdater.GetDefaultCredentials());
            // The 60-second timeout applies to GetRequestStream and GetResponse.
            PluginUpdater.SetTimeout((object)o, 60000);
            // A null proxy makes the request connect directly, ignoring any system proxy.
            PluginUpdater.SetProxy((object)o, null);
            // The User-Agent header is a fixed table string. The generated client id travels in a
            // form field instead.
            PluginUpdater.SetHttpUserAgent((object)o, PluginUpdater.GetLocalizedString(2742));
            // Opening the request stream connects to the server. A failure here throws to the
            // caller.
            Stream requestStream = (Stream)PluginUpdater.GetRequestStream2((object)o);

            string fieldTemplate = (string)PluginUpdater.GetLocalizedString(2848);
            IEnumerator fieldKeys = (IEnumerator)PluginUpdater.GetKeysEnumerator(PluginUpdater.GetKeys(b));
            try
            {
                // The first pass writes only values that are not paths of existing files. A text
                // value that happens to name an existing file is therefore uploaded as that file's
                // contents in the second pass.
                while (PluginUpdater.MoveNextItem(fieldKeys))
                {
                    string key = (string)PluginUpdater.GetCurrentItem(fieldKeys);
                    if (PluginUpdater.FileExists(PluginUpdater.GetItemValue(b, key)))
                        continue;
                    // Writes a boundary line before each text field.
                    PluginUpdater.WriteBytes(requestStream, boundaryBytes, 0, boundaryBytes.Length);
                    // The template takes the field name and its value. NameValueCollection returns
                    // comma-joined values when a key holds several.
                    string field = (string)PluginUpdater.FormatStringWithTwoArgs(fieldTemplate, key, PluginUpdater.GetItemValue(b, key));
                    byte[] fieldBytes = (byte[])PluginUpdater.GetEncodedBytes(PluginUpdater.GetUtf8Encoding(), field);
                    PluginUpdater.WriteBytes(requestStream, fieldBytes, 0, fieldBytes.Length);
                }
            }
            finally
            {
                IDisposable disposable = fieldKeys as IDisposable;
                if (disposable != null)
                    PluginUpdater.DisposeObject(disposable);
            }
            // Writes one more boundary after the text fields, so the following file part, or the
            // trailer when there is none, follows a boundary line.
            PluginUpdater.WriteBytes(requestStream, boundaryBytes, 0, boundaryBytes.Length);

            string fileTemplate = (string)PluginUpdater.GetLocalizedString(2950);
            IEnumerator fileKeys = (IEnumerator)PluginUpdater.GetKeysEnumerator(PluginUpdater.GetKeys(b));
            try
            {
                while (PluginUpdater.MoveNextItem(fileKeys))
                {
                    string key = (string)PluginUpdater.GetCurrentItem(fileKeys);
                    if (!PluginUpdater.FileExists(PluginUpdater.GetItemValue(b, key)))
                        continue;
                    // The part header uses the field name, the full path as the file name, and a
                    // MIME type looked up from the registry.
                    string header = (string)PluginUpdater.FormatStringWithThreeArgs(fileTemplate, key, PluginUpdater.GetItemValue(b, key), this.GetMimeType((string)PluginUpdater.GetItemValue(b, key)));
                    byte[] headerBytes = (byte[])PluginUpdater.GetEncodedBytes(PluginUpdater.GetUtf8Encoding(), header);
                    PluginUpdater.WriteBytes(requestStream, headerBytes, 0, headerBytes.Length);
                    // The file is copied in 4096-byte chunks until Read returns 0, which marks the
                    // end of the file.
                    FileStream fileStream = new FileStream((string)PluginUpdater.GetItemValue(b, key), FileMode.Open, FileAccess.Read);
                    byte[] buffer = new byte[4096];
                    int read = 0;
                    while ((read = PluginUpdater.ReadBytes(fileStream, buffer, 0, buffer.Length)) != 0)
                        PluginUpdater.WriteBytes(requestStream, buffer, 0, read);
                    PluginUpdater.CloseStream(fileStream);
                }
            }
            finally
            {
                IDisposable disposable = fileKeys as IDisposable;
                if (disposable != null)
                    PluginUpdater.DisposeObject(disposable);
            }
            // The trailer closes the multipart body. Closing the request stream finishes the
            // upload before the response is requested.
            byte[] trailerBytes = (byte[])PluginUpdater.GetEncodedBytes(PluginUpdater.GetAsciiEncoding(), PluginUpdater.FormatString(PluginUpdater.GetLocalizedString(3116), boundary));
            PluginUpdater.WriteBytes(requestStream, trailerBytes, 0, trailerBytes.Length);
            PluginUpdater.CloseStream(requestStream);

            try
            {
                // c seconds become milliseconds. For example, c = 3 waits 3000 ms, and c = 0 does
                // not wait.
                PluginUpdater.Sleep(c * 1000);
                string str3 = "";
                // GetResponse throws WebException for error status codes as well as network
                // failures. The catch below turns either into the returned message text.
                WebResponse webResponse = (WebResponse)PluginUpdater.GetResponse2((object)o);
                try
                {
                    Stream stream = (Stream)PluginUpdater.GetResponseStream2((object)webResponse);
                    try
                    {
                        StreamReader streamReader = new StreamReader(stream);
                        try
                        {
                            // The whole body is read as text. StreamReader assumes UTF-8 unless a
                            // byte-order mark says otherwise.
                            str3 = (string)PluginUpdater.ReadToEnd2((object)streamReader);
                        }
                        finally
                        {
                            // Reader, stream and response are disposed in that nested order even
                            // when reading throws.
                            if (streamReader != null)
                                PluginUpdater.DisposeObject((object)streamReader);
                        }
                    }
                    finally
                    {
                        if (stream != null)
                            PluginUpdater.DisposeObject((object)stream);
                    }
                }
                finally
                {
                    if (webResponse != null)
                        PluginUpdater.DisposeObject((object)webResponse);
                }
                return str3;
            }
            catch (Exception ex)
            {
                // The caller receives the message text in place of a body, which CheckForUpdates
                // then fails to parse as JSON and retries.
                return (string)PluginUpdater.GetExceptionMessage((object)ex);
            }
            finally
            {
                o = (HttpWebRequest)null;
            }
        }

        /// <summary>
        /// Maps a file path to a MIME type using the "Content Type"-style value stored under the
        /// extension's HKEY_CLASSES_ROOT key, falling back to a table default. Path.GetExtension
        /// returns null only for a null path.
        /// </summary>
        private string GetMimeType(string a)
        {
            string mimeType = (string)PluginUpdater.GetLocalizedString(3142);
            string extension = (string)PluginUpdater.GetFileExtension((object)a);
            if (extension == null)
                return mimeType;
            // Registry keys are case-insensitive, but the extension keeps its leading dot. For
            // example, "a.PNG" looks up ".png".
            string keyName = (string)PluginUpdater.ToLowerText((object)extension);
            RegistryKey key = (RegistryKey)PluginUpdater.OpenRegistrySubKey(Registry.ClassesRoot, keyName);
            if (key == null)
                return mimeType;
            // Checks the value for null before calling ToString, so an extension key without the
            // value yields the default.
            if (PluginUpdater.GetRegistryValue((object)key, PluginUpdater.GetLocalizedString(3184)) == null)
                return mimeType;
            mimeType = PluginUpdater.GetRegistryValue((object)key, PluginUpdater.GetLocalizedString(3184)).ToString();
            return mimeType;
        }

        /// <summary>
        /// Posts one licensing action. The form fields carry the action name, app name, license
        /// key, client id and client token.
        /// </summary>
        public string SendActionRequest(WoocommerceAction a)
        {
            this.SetAction(a);
            // The action name is the enum's name with one table substring replaced, then
            // lowercased with the current culture.
            string actionName = (string)PluginUpdater.ToLowerText(PluginUpdater.ReplaceText((object)a.ToString(), PluginUpdater.GetLocalizedString(3212), PluginUpdater.GetLocalizedString(3240)));
            string str = "";
            // These repeat the global settings PostRequest applies itself.
            PluginUpdater.SetUseNagleAlgorithm(false);
            PluginUpdater.SetDefaultConnectionLimit(4);
            PluginUpdater.SetExpect100Continue(false);
            PluginUpdater.SetCheckCertificateRevocation(false);
            NameValueCollection collection = new NameValueCollection();
            PluginUpdater.SetHeader((object)collection, PluginUpdater.GetLocalizedString(3268), actionName);
            PluginUpdater.SetHeader((object)collection, PluginUpdater.GetLocalizedString(3298), PluginUpdater.GetAppNameValue());
            // When the license file is missing, LoadLicenseKey shows a blocking input box, so this
            // call can wait on the user before anything is sent.
            PluginUpdater.SetHeader((object)collection, PluginUpdater.GetLocalizedString(3336), this.LoadLicenseKey((string)PluginUpdater.GetUpdateFilePath()));
            PluginUpdater.SetHeader((object)collection, PluginUpdater.GetLocalizedString(3362), PluginUpdater.GetUserAgent());
            PluginUpdater.SetHeader((object)collection, PluginUpdater.GetLocalizedString(3378), PluginUpdater.GetClientToken());
            // Posts with no delay before reading the response.
            str = this.PostRequest(this.GetRequestUrl(), collection, 0);
            return str;
        }

        /// <summary>
        /// Runs the action and loads the response into the instance properties. It returns true
        /// early for an update action with no records. Otherwise it returns whether the license
        /// file exists after the hash check. Every exception is rethrown to the caller.
        /// </summary>
        public bool CheckForUpdates(WoocommerceAction a)
        {
            try
            {
                this.SetAction(a);
                IList<Dictionary<string, object>> dictionaryList = (IList<Dictionary<string, object>>)null;
                this.responseLog = (object)"";
                // Makes up to 30 attempts, 1 second apart after a failure. The loop stops at the
                // first response that deserializes. Each attempt calls LoadLicenseKey again, so
                // the user can be prompted more than once while the file stays missing.
                for (int index = 0; index < 30 && dictionaryList == null; ++index)
                {
                    try
                    {
                        string response = this.SendActionRequest(a);
                        // Appends a separator plus the raw response, then a separator plus the
                        // attempt index.
                        this.responseLog = PluginUpdater.ConcatThreeStrings(this.responseLog, PluginUpdater.GetLocalizedString(1874), (object)response);
                        this.responseLog = PluginUpdater.ConcatObjects(this.responseLog, PluginUpdater.GetLocalizedString(1874), (object)index);
                        // A reply of JSON null deserializes to null without throwing. The break
                        // then still ends the loop, leaving the list null. Error text returned by
                        // PostRequest throws here and triggers a retry.
                        dictionaryList = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<IList<Dictionary<string, object>>>(response);
                        break;
                    }
                    catch (Exception ex)
                    {
                        this.responseLog = PluginUpdater.ConcatObjects(this.responseLog, PluginUpdater.GetLocalizedString(1874), (object)ex);
                        PluginUpdater.Sleep(1000);
                    }
                }
                // For Plugin_Update, a null or empty list returns true before any field or file is
                // touched. For other actions an empty list reaches dictionaryList[0], which
                // throws, and the outer handler rethrows it.
                if ((dictionaryList == null || PluginUpdater.GetCount(dictionaryList) <= 0) && this.GetAction() == WoocommerceAction.Plugin_Update)
                    return true;
                if (dictionaryList != null)
                {
                    // Only the first record is read. Keys present with a JSON null value throw on
                    // ToString.
                    Dictionary<string, object> dictionary = dictionaryList[0];
                    this.SetLatestVersion(dictionary.ContainsKey((string)PluginUpdater.GetLocalizedString(3396)) ? dictionary[(string)PluginUpdater.GetLocalizedString(3396)].ToString() : "");
                    this.SetPackageHash(dictionary.ContainsKey((string)PluginUpdater.GetLocalizedString(3412)) ? dictionary[(string)PluginUpdater.GetLocalizedString(3412)].ToString() : "");
                    // A missing key falls back to a table default rather than "".
                    this.SetProductKey(dictionary.ContainsKey((string)PluginUpdater.GetLocalizedString(3378)) ? dictionary[(string)PluginUpdater.GetLocalizedString(3378)].ToString() : (string)PluginUpdater.GetLocalizedString(3438));
                    // This key holds either a nested details object, whose fields fill the
                    // properties, or a plain value that becomes Message.
                    if (dictionary.ContainsKey((string)PluginUpdater.GetLocalizedString(3456)))
                    {
                        this.Message = "";
                        if (dictionary[(string)PluginUpdater.GetLocalizedString(3456)] is Dictionary<string, object> dictionary1)
                        {
                            // The nested object's product key replaces the top-level one set just
                            // above.
                            this.SetProductKey(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3378)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3378)].ToString() : (string)PluginUpdater.GetLocalizedString(3438));
                            this.SetCurrentVersion(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3474)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3474)].ToString() : (string)PluginUpdater.GetLocalizedString(3438));
                            this.Name = dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3500)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3500)].ToString() : "";
                            this.SetChangelog(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3512)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3512)].ToString() : "");
                            this.SetInstallPath(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3540)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3540)].ToString() : "");
                            this.SetPackageFileName(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3558)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3558)].ToString() : "");
                            this.SetDownloadLink(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3588)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3588)].ToString() : "");
                            // The link is HTML-decoded, so "&amp;" in it becomes "&".
                            this.SetDownloadLink((string)PluginUpdater.HtmlDecode(this.GetDownloadLink()));
                            this.SetExpiryDate(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3620)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3620)].ToString() : "");
                            this.SetExtraInfo(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3636)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3636)].ToString() : "");
                            this.SetTitle(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3652)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3652)].ToString() : "");
                            this.SetStatusText(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3672)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3672)].ToString() : "");
                            this.SetExcludedFiles(dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3692)) ? dictionary1[(string)PluginUpdater.GetLocalizedString(3692)] as string[] : new string[1]
                            {
                ""
                            });
                            // Replaces one table substring with the same suffix appended to the
                            // request URL, in both the install path and the package file name.
                            this.SetInstallPath((string)PluginUpdater.ReplaceText((object)this.GetInstallPath(), PluginUpdater.GetLocalizedString(3712), PluginUpdater.GetLocalizedString(2574)));
                            this.SetPackageFileName((string)PluginUpdater.ReplaceText((object)this.GetPackageFileName(), PluginUpdater.GetLocalizedString(3712), PluginUpdater.GetLocalizedString(2574)));
                            // Checksum and signature change only when the nested object has this
                            // sub-object; otherwise they keep earlier values.
                            if (dictionary1.ContainsKey((string)PluginUpdater.GetLocalizedString(3720)) && dictionary1[(string)PluginUpdater.GetLocalizedString(3720)] is Dictionary<string, object> dictionary2)
                            {
                                this.SetChecksum(dictionary2.ContainsKey((string)PluginUpdater.GetLocalizedString(3738)) ? dictionary2[(string)PluginUpdater.GetLocalizedString(3738)].ToString() : "");
                                this.SetSignature(dictionary2.ContainsKey((string)PluginUpdater.GetLocalizedString(3748)) ? dictionary2[(string)PluginUpdater.GetLocalizedString(3748)].ToString() : "");
                            }
                        }
                        else
                            this.Message = dictionary[(string)PluginUpdater.GetLocalizedString(3456)].ToString();
                    }
                    else
                        this.Message = "";
                }
                // The table string is tested for containing the package hash. An empty hash is
                // always contained. A null hash, possible on a fresh instance when no records
                // arrived for a non-update action, throws ArgumentNullException, which is
                // rethrown.
                if (!PluginUpdater.ContainsText((object)PluginUpdater.GetLocalizedString(3760), (object)this.GetPackageHash()))
                    return PluginUpdater.FileExists(PluginUpdater.GetUpdateFilePath());
                // When the hash matches, the license file is deleted and the update button click
                // is queued. The click only runs later on the dispatcher, so the existence check
                // right after the delete normally returns false.
                if (PluginUpdater.FileExists(PluginUpdater.GetUpdateFilePath()))
                    PluginUpdater.DeleteFile(PluginUpdater.GetUpdateFilePath());
                this.DispatchUpdateButtonClick();
                return PluginUpdater.FileExists(PluginUpdater.GetUpdateFilePath());
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack so callers see the first failure.
                throw;
            }
        }

        /// <summary>
        /// Returns the plaintext license key for the file at a. An existing file is decrypted, and
        /// otherwise the user is prompted and a non-empty answer is encrypted and saved. Any
        /// exception deletes the file and yields "", so the next call prompts again.
        /// </summary>
        internal string LoadLicenseKey(string a)
        {
            try
            {
                // The same table strings are used for both decrypting and encrypting, so the
                // stored file must round-trip through them.
                string str = (string)PluginUpdater.GetLocalizedString(3812);
                if (PluginUpdater.FileExists((object)a))
                    return (string)PluginUpdater.InvokeLicenseDecoder((object)PluginUpdater.TrimText(PluginUpdater.ReadAllText((object)a)), (object)str, PluginUpdater.GetLocalizedString(3944));
                // Without a file the app is marked not activated and the update button click is
                // queued before prompting.
                Guards.UpdateManager.IsActivated = false;
                this.DispatchUpdateButtonClick();
                // The helper thread must start before InputBox, because InputBox blocks this
                // thread until the box closes. The helper waits 500 ms, then raises the box by its
                // title.
                Thread thread = new Thread(new ThreadStart(PluginUpdater.CenterInputWindow));
                PluginUpdater.StartThread((object)thread);
                PluginUpdater.SetInputWindowActive(true);
                // The box's title is built from the same three parts CenterInputWindow searches
                // for, so both must stay in step. InputBox returns "" on Cancel, and -1, -1 leaves
                // its position to the default.
                string str1 = (string)PluginUpdater.TrimText(PluginUpdater.ShowInputBox(PluginUpdater.GetLocalizedString(4012), PluginUpdater.ConcatThreeStrings(PluginUpdater.GetLocalizedString(4074), PluginUpdater.GetAppNameValue(), PluginUpdater.GetLocalizedString(4126)), (object)"", -1, -1));
                // Only a non-empty answer is encrypted and written. After a cancel no file exists,
                // so the next request prompts again.
                if (!PluginUpdater.IsNullOrEmptyText((object)str1))
                {
                    string str2 = (string)PluginUpdater.InvokeLicenseEncoder((object)str1, (object)str, PluginUpdater.GetLocalizedString(3944));
                    PluginUpdater.WriteTextFile((object)a, (object)str2);
                }
                return str1;
            }
            catch
            {
                if (PluginUpdater.FileExists((object)a))
                    PluginUpdater.DeleteFile((object)a);
                return "";
            }
            finally
            {
                // Releases the main window on every path, including the file-read path that never
                // locked it.
                PluginUpdater.SetInputWindowActive(false);
            }
        }

        /// <summary>
        /// Waits 500 ms for the input box to appear, then makes it topmost without moving or
        /// resizing it. If the box is not up yet, or its title differs, nothing happens.
        /// </summary>
        public static void CenterInputWindow()
        {
            PluginUpdater.Sleep(500);
            IntPtr window = PluginUpdater.FindWindow((string)null, (string)PluginUpdater.ConcatThreeStrings(PluginUpdater.GetLocalizedString(4074), PluginUpdater.GetAppNameValue(), PluginUpdater.GetLocalizedString(4126)));
            if (PluginUpdater.PointersDiffer(window, IntPtr.Zero))
                PluginUpdater.SetWindowPos(window, PluginUpdater.HwndTopmost, 0, 0, 0, 0, 67U);
        }

        static PluginUpdater()
        {
            PluginUpdater.HwndTopmost = new IntPtr(-1);
        }

        internal static void SetAppUserAgent(object a) => PluginUpdater.SetUserAgentValue(a);

        internal static object GetAssemblyName(object a) => (object)((Assembly)a).GetName();

        internal static object GetAssemblyNameText(object a) => (object)((AssemblyName)a).Name;

        internal static object GetFileStem(object a) => (object)Path.GetFileNameWithoutExtension((string)a);

        internal static void StoreAppName(object a) => PluginUpdater.SetAppName(a);

        internal static object GetSpecialFolderPath(Environment.SpecialFolder a) => (object)Environment.GetFolderPath(a);

        /// <summary>
        /// Every literal text in this class, including keys, URL parts and format strings, comes
        /// from this table by numeric index.
        /// </summary>
        internal static object GetLocalizedString(int a) => StringResources.StringTable.Get(a);

        internal static object GetAppNameValue() => (object)PluginUpdater.GetAppName();

        internal static object ConcatFourStrings(object a, object b, object c, object e) => (object)string.Concat((string)a, (string)b, (string)c, (string)e);

        internal static object ChangeFileExtension(object a, object b) => (object)Path.ChangeExtension((string)a, (string)b);

        internal static void SetUpdateFilePath(object a) => PluginUpdater.SetUpdateFilePathValue(a);

        internal static object GetVersionInfo(object a) => (object)FileVersionInfo.GetVersionInfo((string)a);

        internal static object GetProductVersion(object a) => (object)((FileVersionInfo)a).ProductVersion;

        /// <summary>
        /// String != compares ordinally, so only an exact match counts as equal.
        /// </summary>
        internal static bool StringsDiffer(object a, object b) => (string)a != (string)b;

        internal static object GetFileVersion(object a) => (object)((FileVersionInfo)a).FileVersion;

        internal static void SetClientToken(object a) => PluginUpdater.SetClientTokenValue(a);

        internal static bool EndsWithText(object a, object b) => ((string)a).EndsWith((string)b);

        internal static object ConcatStrings(object a, object b) => (object)string.Concat((string)a, (string)b);

        internal static object GetCurrentApplication() => (object)Application.Current;

        internal static object GetDispatcher(object a) => (object)((DispatcherObject)a).Dispatcher;

        /// <summary>
        /// BeginInvoke queues the delegate and returns a DispatcherOperation at once, without
        /// waiting for it to run.
        /// </summary>
        internal static object BeginInvokeOnDispatcher(object a, object b, object c) => (object)((Dispatcher)a).BeginInvoke((Delegate)b, (object[])c);

        internal static void SetUseNagleAlgorithm(bool a) => ServicePointManager.UseNagleAlgorithm = a;

        internal static void SetDefaultConnectionLimit(int a) => ServicePointManager.DefaultConnectionLimit = a;

        internal static void SetExpect100Continue(bool a) => ServicePointManager.Expect100Continue = a;

        internal static void SetCheckCertificateRevocation(bool a) => ServicePointManager.CheckCertificateRevocationList = a;

        internal static DateTime GetNow() => DateTime.Now;

        internal static object GetAsciiEncoding() => (object)Encoding.ASCII;

        internal static object FormatString(object a, object b) => (object)string.Format((string)a, b);

        internal static object GetEncodedBytes(object a, object b) => (object)((Encoding)a).GetBytes((string)b);

        internal static object CreateWebRequest(object a) => (object)WebRequest.Create((string)a);

        internal static object GetRequestHeaders(object a) => (object)((WebRequest)a).Headers;

        internal static void ClearHeaders(object a) => ((NameValueCollection)a).Clear();

        internal static void SetPreAuthenticate(object a, bool b) => ((WebRequest)a).PreAuthenticate = b;

        internal static void SetAllowAutoRedirect(object a, bool b) => ((HttpWebRequest)a).AllowAutoRedirect = b;

        internal static void SetContentType(object a, object b) => ((WebRequest)a).ContentType = (string)b;

        internal static void SetHttpMethod(object a, object b) => ((WebRequest)a).Method = (string)b;

        internal static void SetKeepAlive(object a, bool b) => ((HttpWebRequest)a).KeepAlive = b;

        internal static object GetDefaultCredentials() => (object)CredentialCache.DefaultCredentials;

        internal static void SetCredentials(object a, object b) => ((WebRequest)a).Credentials = (ICredentials)b;

        internal static void SetTimeout(object a, int b) => ((WebRequest)a).Timeout = b;

        internal static void SetProxy(object a, object b) => ((WebRequest)a).Proxy = (IWebProxy)b;

        internal static void SetHttpUserAgent(object a, object b) => ((HttpWebRequest)a).UserAgent = (string)b;

        internal static object GetRequestStream2(object a) => (object)((WebRequest)a).GetRequestStream();

        internal static object GetKeys(object a) => (object)((NameObjectCollectionBase)a).Keys;

        internal static object GetKeysEnumerator(object a) => (object)((NameObjectCollectionBase.KeysCollection)a).GetEnumerator();

        internal static object GetCurrentItem(object a) => ((IEnumerator)a).Current;

        /// <summary>
        /// Returns null for a missing key. Several values under one key come back comma-joined.
        /// </summary>
        internal static object GetItemValue(object a, object b) => (object)((NameValueCollection)a)[(string)b];

        /// <summary>
        /// File.Exists returns false for null, empty or invalid paths instead of throwing, which
        /// PostRequest relies on for its text/file split.
        /// </summary>
        internal static bool FileExists(object a) => File.Exists((string)a);

        internal static void WriteBytes(object a, object b, int c, int e) => ((Stream)a).Write((byte[])b, c, e);

        internal static object FormatStringWithTwoArgs(object a, object b, object c) => (object)string.Format((string)a, b, c);

        internal static object GetUtf8Encoding() => (object)Encoding.UTF8;

        internal static bool MoveNextItem(object a) => ((IEnumerator)a).MoveNext();

        internal static void DisposeObject(object a) => ((IDisposable)a).Dispose();

        internal static object FormatStringWithThreeArgs(object a, object b, object c, object e) => (object)string.Format((string)a, b, c, e);

        internal static int ReadBytes(object a, object b, int c, int e) => ((Stream)a).Read((byte[])b, c, e);

        internal static void CloseStream(object a) => ((Stream)a).Close();

        internal static void Sleep(int a) => Thread.Sleep(a);

        internal static object GetResponse2(object a) => (object)((WebRequest)a).GetResponse();

        internal static object GetResponseStream2(object a) => (object)((WebResponse)a).GetResponseStream();

        internal static object ReadToEnd2(object a) => (object)((TextReader)a).ReadToEnd();

        internal static object GetExceptionMessage(object a) => (object)((Exception)a).Message;

        internal static object GetFileExtension(object a) => (object)Path.GetExtension((string)a);

        /// <summary>
        /// ToLower uses the current culture.
        /// </summary>
        internal static object ToLowerText(object a) => (object)((string)a).ToLower();

        internal static object OpenRegistrySubKey(object a, object b) => (object)((RegistryKey)a).OpenSubKey((string)b);

        internal static object GetRegistryValue(object a, object b) => ((RegistryKey)a).GetValue((string)b);

        internal static object ReplaceText(object a, object b, object c) => (object)((string)a).Replace((string)b, (string)c);

        /// <summary>
        /// The indexer setter replaces any earlier value stored under the key rather than adding
        /// another.
        /// </summary>
        internal static void SetHeader(object a, object b, object c) => ((NameValueCollection)a)[(string)b] = (string)c;

        internal static object GetUpdateFilePath() => (object)PluginUpdater.GetUpdateFilePathValue();

        internal static object GetUserAgent() => (object)PluginUpdater.GetUserAgentValue();

        internal static object GetClientToken() => (object)PluginUpdater.GetClientTokenValue();

        internal static object ConcatThreeStrings(object a, object b, object c) => (object)string.Concat((string)a, (string)b, (string)c);

        /// <summary>
        /// string.Concat(object, ...) treats null as empty and uses ToString, so exceptions and
        /// ints can be appended to the log.
        /// </summary>
        internal static object ConcatObjects(object a, object b, object c) => (object)string.Concat(a, b, c);

        /// <summary>
        /// The cast succeeds for the List instances JavaScriptSerializer produces for IList
        /// targets.
        /// </summary>
        internal static int GetCount(object a) => ((ICollection<Dictionary<string, object>>)a).Count;

        internal static object HtmlDecode(object a) => (object)HttpUtility.HtmlDecode((string)a);

        internal static bool ContainsText(object a, object b) => ((string)a).Contains((string)b);

        internal static void DeleteFile(object a) => File.Delete((string)a);

        internal static object ReadAllText(object a) => (object)File.ReadAllText((string)a);

        internal static object TrimText(object a) => (object)((string)a).Trim();

        internal static object InvokeLicenseDecoder(object a, object b, object c) => (object)LicenseKeyCipher.Decrypt(a, b, c);

        internal static void StartThread(object a) => ((Thread)a).Start();

        internal static void SetInputWindowActive(bool a) => Guards.UpdateManager.LockMainWindow(a);

        internal static object ShowInputBox(
          object a,
          object b,
          object c,
          int e,
          int m)
        {
            // Shows a modal VB input box and blocks until the user closes it.
            return (object)Interaction.InputBox((string)a, (string)b, (string)c, e, m);
        }

        internal static bool IsNullOrEmptyText(object a) => string.IsNullOrEmpty((string)a);

        internal static object InvokeLicenseEncoder(object a, object b, object c) => (object)LicenseKeyCipher.Encrypt(a, b, c);

        internal static void WriteTextFile(object a, object b) => File.WriteAllText((string)a, (string)b);

        internal static bool PointersDiffer(IntPtr a, IntPtr b) => a != b;

        /// <summary>
        /// Turns KeepAlive off on every HTTP request this client creates, so each request closes
        /// its connection. Non-HTTP requests are returned unchanged.
        /// </summary>
        internal class KeepAliveWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest request = base.GetWebRequest(address);
                if (request is HttpWebRequest)
                    KeepAliveWebClient.SetKeepAliveFalse((object)request as HttpWebRequest, false);
                return request;
            }

            internal static void SetKeepAliveFalse(object a, bool b) => ((HttpWebRequest)a).KeepAlive = b;
        }

        /// <summary>
        /// Holds the single instance whose ClickUpdateButton method is wrapped in the cached
        /// dispatcher delegate.
        /// </summary>
        [Serializable]
        private sealed class UpdateButtonInvoker
        {
            public static readonly PluginUpdater.UpdateButtonInvoker Instance;

            /// <summary>
            /// Filled on first use by DispatchUpdateButtonClick and reused after that.
            /// </summary>
            public static Action ClickHandler;

            static UpdateButtonInvoker()
            {
                UpdateButtonInvoker.Instance = new PluginUpdater.UpdateButtonInvoker();
            }

            /// <summary>
            /// Clicks the main window's named update button, but only when a named TextBlock inside
            /// it shows exactly the expected table text. Otherwise it returns quietly. The click
            /// goes through the automation Invoke pattern, which raises Click as a user press
            /// would, and throws ElementNotEnabledException if the button is disabled.
            /// </summary>
            internal void ClickUpdateButton()
            {
                Button button = UpdateButtonInvoker.FindElementByName(UpdateButtonInvoker.GetMainWindow(UpdateButtonInvoker.GetApplicationCurrent()), UpdateButtonInvoker.GetUiLocalizedString(4132)) as Button;
                // FindName searches the button's namescope and returns null when no element has
                // that name or it is not a TextBlock.
                TextBlock textBlock = button != null ? UpdateButtonInvoker.FindElementByName(button, UpdateButtonInvoker.GetUiLocalizedString(4170)) as TextBlock : null;
                if (textBlock == null)
                    return;
                if (!UpdateButtonInvoker.StringEquals(UpdateButtonInvoker.GetTextBlockText(textBlock), UpdateButtonInvoker.GetUiLocalizedString(4200)))
                    return;
                ButtonAutomationPeer automationPeer = new ButtonAutomationPeer(button);
                // Returns quietly when the peer offers no Invoke pattern.
                IInvokeProvider invokeProvider = UpdateButtonInvoker.GetAutomationPattern(automationPeer, PatternInterface.Invoke) as IInvokeProvider;
                if (invokeProvider == null)
                    return;
                UpdateButtonInvoker.InvokeButtonProvider(invokeProvider);
            }

            internal static object GetApplicationCurrent()
            {
                return Application.Current;
            }

            internal static object GetMainWindow(object a)
            {
                return ((Application)a).MainWindow;
            }

            internal static object GetUiLocalizedString(int a)
            {
                return StringResources.StringTable.Get(a);
            }

            internal static object FindElementByName(object a, object b)
            {
                return ((FrameworkElement)a).FindName((string)b);
            }

            internal static object GetTextBlockText(object a)
            {
                return ((TextBlock)a).Text;
            }

            internal static bool StringEquals(object a, object b)
            {
                return (string)a == (string)b;
            }

            internal static object GetAutomationPattern(object a, PatternInterface b)
            {
                return ((AutomationPeer)a).GetPattern(b);
            }

            internal static void InvokeButtonProvider(object a)
            {
                ((IInvokeProvider)a).Invoke();
            }
        }
    }
}
