/*
 * Checks a licence status through PluginUpdater and records the result in the static IsActivated
 * flag, offering a downloaded update along the way. The static constructor calls CheckLicense the
 * first time the class is used. CheckLicense finds the host executable and returns early unless
 * its original file name matches a string table entry. Otherwise it sends a status check, then
 * either a plugin update request or an activation request, and branches on each returned package
 * hash. WarnIfNotActivated shows a blocking message when the flag is false. The other helpers
 * build update file paths, map custom message box results back to button labels, and click main
 * window menu items through UI automation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.VisualBasic;
using StringResources;
using Updater;

namespace Guards
{
    internal static class UpdateManager
    {
        /// <summary>
        /// Starts true, so every early return that does not set it keeps the plugin activated; only
        /// CheckLicense sets it false.
        /// </summary>
        public static bool IsActivated = true;
        /// <summary>
        /// Cleared once a host passes the file name test, so any later CheckLicense call in the
        /// same process reports activated without contacting the updater.
        /// </summary>
        private static bool firstCheck = true;
        /// <summary>
        /// Shared across ClickMenuItem calls; the empty initial item gives the header comparison an
        /// object before any real item has been seen.
        /// </summary>
        private static MenuItem lastMenuItem = new MenuItem();
        private static Separator lastSeparator = new Separator();

        /// <summary>
        /// Running CheckLicense here means IsActivated already reflects the check when outside code
        /// first reads it.
        /// </summary>
        static UpdateManager()
        {
            CheckLicense();
        }

        /// <summary>
        /// Returns true only when the plugin is not activated. Dispatcher.Invoke runs the delegate
        /// synchronously on the UI thread, so this method returns after the message box is closed.
        /// </summary>
        public static bool WarnIfNotActivated()
        {
            if (IsActivated == false)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The lock calls only queue their change on the dispatcher, so the window's
                    // enabled state changes when the dispatcher processes them, not at this line.
                    LockMainWindow(true);
                    MessageBox.Show(Application.Current.MainWindow,
                        String.Concat(StringTable.Get(2130), Assembly.GetExecutingAssembly().GetName().Name, StringTable.Get(2180)),
                        StringTable.Get(2532), MessageBoxButton.OK, MessageBoxImage.Hand);
                    LockMainWindow(false);
                });
                return true;
            }
            return false;
        }

        public static void LockMainWindow(bool locked)
        {
            // BeginInvoke returns at once, so callers on any thread can use this without waiting
            // for the UI thread.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                Application.Current.MainWindow.IsEnabled = !locked;
            }), new object[] { });
        }

        private static string GetUpdateExePath()
        {
            // Built by joining the roaming application data folder, a string table entry, the
            // assembly name and a second entry; GetUpdateZipPath derives its path from this one.
            string path = String.Concat(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.Get(0), Assembly.GetExecutingAssembly().GetName().Name, StringTable.Get(46));
            return path;
        }

        /// <summary>
        /// Any exception, including one from File.Delete, is swallowed, and the menu click after it
        /// is then skipped.
        /// </summary>
        private static void RemoveDownloadedUpdate()
        {
            try
            {
                if (File.Exists(GetUpdateExePath()))
                {
                    File.Delete(GetUpdateExePath());
                }
                ClickMenuItem(StringTable.Get(58));
            }
            catch (Exception)
            {
            }
        }

        private static string GetUpdateZipPath()
        {
            // String.Replace changes every occurrence of entry 46 in the path, not only the
            // trailing one.
            string path = GetUpdateExePath().Replace(StringTable.Get(46), StringTable.Get(76));
            return path;
        }

        /// <summary>
        /// buttons must be an object array; a string[] also passes because arrays are covariant.
        /// The label count chooses the dialog, and any count other than 1, 2 or 3 returns an empty
        /// string without showing anything.
        /// </summary>
        private static string ShowCustomMessageBox(object message, object caption, object buttons, MessageBoxImage image)
        {
            string result = "";
            MessageBoxResult answer;
            object[] labels = (object[])buttons;
            if (labels.Length == 1)
            {
                answer = WPFCustomMessageBox.CustomMessageBox.ShowOK((string)message, (string)caption, (string)labels[0], image);
                // The MessageBoxResult name is turned into the chosen label. Two Replace passes
                // each cover one possible result name per button. With three labels, a name equal
                // to entry 162 becomes labels[0], which CheckLicense then compares with its own
                // labels.
                result = answer.ToString();
                result = result.Replace(StringTable.Get(114), (string)labels[0]);
                result = result.Replace(StringTable.Get(122), (string)labels[0]);
            }
            else if (labels.Length == 2)
            {
                answer = WPFCustomMessageBox.CustomMessageBox.ShowOKCancel((string)message, (string)caption, (string)labels[0], (string)labels[1], image);
                result = answer.ToString();
                result = result.Replace(StringTable.Get(114), (string)labels[0]).Replace(StringTable.Get(130), (string)labels[1]);
                result = result.Replace(StringTable.Get(122), (string)labels[0]).Replace(StringTable.Get(146), (string)labels[1]);
            }
            else if (labels.Length == 3)
            {
                answer = WPFCustomMessageBox.CustomMessageBox.ShowYesNoCancel((string)message, (string)caption, (string)labels[0], (string)labels[1], (string)labels[2], image);
                result = answer.ToString();
                result = result.Replace(StringTable.Get(162), (string)labels[0]).Replace(StringTable.Get(172), (string)labels[1]).Replace(StringTable.Get(130), (string)labels[2]);
                result = result.Replace(StringTable.Get(180), (string)labels[0]).Replace(StringTable.Get(190), (string)labels[1]).Replace(StringTable.Get(146), (string)labels[2]);
            }
            return result;
        }

        private static string GetProcessProperty(int processId)
        {
            // Builds a WMI query by appending the process id to a string table entry. The method
            // returns the named property of the first match, or null when nothing matches.
            string query = String.Concat(StringTable.Get(1954), processId);
            using (var searcher = new ManagementObjectSearcher(query))
            using (var results = searcher.Get())
            {
                var first = results.Cast<ManagementObject>().FirstOrDefault();
                if (first != null)
                {
                    // A null property value casts to null, but a value that is not a string throws
                    // InvalidCastException here.
                    return (string)first[StringTable.Get(2098)];
                }
            }
            return null;
        }

        private static void ClickMenuItem(object menuText)
        {
            string text = (string)menuText;
            // The search and click run later on the UI thread, so ClickMenuItem returns before the
            // item is invoked.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                List<MenuItem> menus = FindChildren<MenuItem>(Application.Current.MainWindow);
                foreach (MenuItem menu in menus)
                {
                    foreach (object item in menu.Items)
                    {
                        MenuItem menuItem = item as MenuItem;
                        if (menuItem != null)
                        {
                            // Each item replaces the remembered one. When the current entry is a
                            // Separator, the previous MenuItem is still the one compared below.
                            lastMenuItem = menuItem;
                        }
                        else
                        {
                            Separator separator = item as Separator;
                            if (separator != null)
                            {
                                lastSeparator = separator;
                            }
                        }

                        // The header is converted to text and two string table entries are removed
                        // from it before the exact comparison with the requested text.
                        if (text != Convert.ToString(lastMenuItem.Header).Replace(StringTable.Get(2546), "").Replace(StringTable.Get(2552), ""))
                        {
                            continue;
                        }

                        // Invoking through the automation peer raises the item's click as a user
                        // would. The break ends the scan of this menu's items only.
                        var peer = new MenuItemAutomationPeer(lastMenuItem);
                        var invoker = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                        if (invoker != null)
                        {
                            invoker.Invoke();
                        }
                        break;
                    }
                }
            }), new object[] { });
        }

        /// <summary>
        /// Merges results from the visual and logical trees. Distinct drops elements found in both,
        /// so each match is returned once.
        /// </summary>
        private static List<T> FindChildren<T>(object root) where T : DependencyObject
        {
            var found = new List<T>();
            found.AddRange(FindVisualChildren<T>(root));
            found.AddRange(FindLogicalChildren<T>(root));
            return found.Distinct().ToList();
        }

        private static IEnumerable<T> FindVisualChildren<T>(object root) where T : DependencyObject
        {
            // Throws InvalidCastException when root is not a DependencyObject, and yields nothing
            // when root is null.
            var parent = (DependencyObject)root;
            if (parent == null)
            {
                yield break;
            }
            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(parent); index++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, index);
                if (child != null && child is T)
                {
                    yield return (T)child;
                }
                // Recurses through FindChildren rather than itself, so every visual child also
                // contributes its logical descendants.
                foreach (T descendant in FindChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        private static List<T> FindLogicalChildren<T>(object root) where T : DependencyObject
        {
            var found = new List<T>();
            CollectLogicalChildren<T>(root as DependencyObject, found);
            return found;
        }

        private static void CollectLogicalChildren<T>(object parent, List<T> found) where T : DependencyObject
        {
            var children = LogicalTreeHelper.GetChildren((DependencyObject)parent);
            foreach (object child in children)
            {
                // Logical children can be plain objects such as strings. These are skipped and not
                // searched further.
                if (child is DependencyObject)
                {
                    var node = child as DependencyObject;
                    if (child is T)
                    {
                        found.Add(child as T);
                    }
                    CollectLogicalChildren<T>(node, found);
                }
            }
        }

        public static void CheckLicense()
        {
            PluginUpdater updater = null;
            try
            {
                // When Location is empty, the WMI property is tried next, then the first command
                // line argument.
                string hostPath = Assembly.GetEntryAssembly().Location;
                if (string.IsNullOrEmpty(hostPath))
                {
                    hostPath = GetProcessProperty(Process.GetCurrentProcess().Id);
                }
                if (string.IsNullOrEmpty(hostPath))
                {
                    hostPath = Environment.GetCommandLineArgs()[0];
                }

                // Only a host whose lower-cased original file name equals entry 198 is checked
                // further; any other host is treated as activated. A null OriginalFilename throws
                // and is handled by the catch below.
                if (FileVersionInfo.GetVersionInfo(hostPath).OriginalFilename.ToLower() != StringTable.Get(198))
                {
                    IsActivated = true;
                    return;
                }
                if (!firstCheck)
                {
                    IsActivated = true;
                    return;
                }

                firstCheck = false;
                string zipPath = GetUpdateZipPath();
                updater = new PluginUpdater(StringTable.Get(232), Assembly.GetExecutingAssembly());
                updater.CheckForUpdates(WoocommerceAction.Status_Check);

                // The hash from the status request decides the path. Entry 282 means activated. An
                // existing marker file at the zip path then stops here, so a declined update is
                // not offered again.
                if (updater.GetPackageHash() == StringTable.Get(282))
                {
                    IsActivated = true;
                    if (File.Exists(zipPath))
                    {
                        return;
                    }

                    // Waits 500 ms before a fresh updater sends the plugin update request. The
                    // update is offered only when the hash equals entry 294.
                    Thread.Sleep(500);
                    updater = new PluginUpdater(StringTable.Get(232), Assembly.GetExecutingAssembly());
                    updater.CheckForUpdates(WoocommerceAction.Plugin_Update);
                    if (updater.GetPackageHash() != StringTable.Get(294))
                    {
                        return;
                    }

                    // If the update exe does not exist, GetVersionInfo throws. The catch then sees
                    // the Plugin_Update action and leaves the plugin activated.
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(GetUpdateExePath());
                    string installedVersion = versionInfo.ProductVersion != "" ? versionInfo.ProductVersion : versionInfo.FileVersion;
                    string answer = ShowCustomMessageBox(
                        String.Concat(new string[] { updater.GetDownloadLink(), StringTable.Get(306), installedVersion, StringTable.Get(350), updater.GetCurrentVersion() }),
                        String.Concat(StringTable.Get(386), Assembly.GetExecutingAssembly().GetName().Name, StringTable.Get(452)),
                        new string[] { StringTable.Get(458), StringTable.Get(502), StringTable.Get(518) },
                        MessageBoxImage.Asterisk);
                    // The answer is a label because ShowCustomMessageBox maps results back to
                    // labels. Entry 502 starts the install path, entry 458 writes the marker file,
                    // and the third button does nothing.
                    if (answer == StringTable.Get(502))
                    {
                        Process.Start(updater.GetInstallPath());
                    }
                    else if (answer == StringTable.Get(458))
                    {
                        File.WriteAllText(zipPath, StringTable.Get(534));
                    }
                    return;
                }

                string status = updater.GetPackageHash();
                if (status == StringTable.Get(680))
                {
                    Interaction.MsgBox(StringTable.Get(716), MsgBoxStyle.OkOnly, null);
                }

                // Waits 2000 ms, then sends an activation request with a new updater.
                Thread.Sleep(2000);
                updater = new PluginUpdater(StringTable.Get(232), Assembly.GetExecutingAssembly());
                updater.CheckForUpdates(WoocommerceAction.Activate);
                status = updater.GetPackageHash();

                // Entries 800 and 836 leave the flag unchanged. Entry 824 clears it but keeps the
                // downloaded update. Entries 812, 848, 860 and any unknown hash also remove the
                // update.
                if (status == StringTable.Get(800))
                {
                    Interaction.MsgBox(StringTable.Get(872), MsgBoxStyle.OkOnly, null);
                }
                else if (status == StringTable.Get(812))
                {
                    RemoveDownloadedUpdate();
                    IsActivated = false;
                    Interaction.MsgBox(StringTable.Get(994), MsgBoxStyle.OkOnly, null);
                }
                else if (status == StringTable.Get(824))
                {
                    IsActivated = false;
                    Interaction.MsgBox(StringTable.Get(1024), MsgBoxStyle.OkOnly, null);
                }
                else if (status == StringTable.Get(836))
                {
                    Interaction.MsgBox(StringTable.Get(1254), MsgBoxStyle.OkOnly, null);
                }
                else if (status == StringTable.Get(848))
                {
                    RemoveDownloadedUpdate();
                    IsActivated = false;
                    Interaction.MsgBox(StringTable.Get(1458), MsgBoxStyle.OkOnly, null);
                }
                else if (status == StringTable.Get(860))
                {
                    RemoveDownloadedUpdate();
                    IsActivated = false;
                    Interaction.MsgBox(StringTable.Get(1502), MsgBoxStyle.OkOnly, null);
                }
                else
                {
                    RemoveDownloadedUpdate();
                    IsActivated = false;
                    Interaction.MsgBox(StringTable.Get(1550), MsgBoxStyle.OkOnly, null);
                }

                // Recomputes the flag from the same hash: only entries 800 and 836 end activated.
                // This also sets true in the two branches above that left the flag untouched.
                if (updater.GetPackageHash() == StringTable.Get(800))
                {
                    IsActivated = true;
                }
                else if (updater.GetPackageHash() == StringTable.Get(836))
                {
                    IsActivated = true;
                }
                else
                {
                    IsActivated = false;
                }
            }
            catch (Exception ex)
            {
                string title = String.Concat(StringTable.Get(1664), Assembly.GetExecutingAssembly().GetName().Name, StringTable.Get(1694));
                // An existing file at the personal folder path joined with entry 1596 forces
                // deactivation and shows the exception details. Without it, a failure during the
                // Plugin_Update step keeps the plugin activated, and a failure at any other step
                // deactivates it.
                if (File.Exists(String.Concat(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StringTable.Get(1596))))
                {
                    IsActivated = false;
                    MessageBox.Show(title, String.Concat(new object[] { StringTable.Get(1768), ex.Message, StringTable.Get(1874), ex }));
                }
                else if (updater != null && updater.GetAction() == WoocommerceAction.Plugin_Update)
                {
                    IsActivated = true;
                }
                else
                {
                    IsActivated = false;
                    Interaction.MsgBox(title, MsgBoxStyle.OkOnly, StringTable.Get(1886));
                }
            }
        }
    }
}
