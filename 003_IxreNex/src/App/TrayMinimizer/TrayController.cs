/*
 * Moves a WPF window into a Windows Forms tray icon and brings it back when the icon or its
 * balloon is clicked. Configure stores the window and all display settings in static fields, then
 * either hooks the window's StateChanged event or minimizes the window and runs the handler at
 * once. The handler rebuilds the tray icon on each run, decides whether the window goes to the
 * tray, and shows a balloon once per tray session. A click restores the window, tears the icon
 * down and clears the balloon flag so the next trip to the tray shows it again.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace App.TrayMinimizer
{
    class TrayController
    {

        #region Private Fields

        private static object main;
        public static NotifyIcon TrayIcon;
        /// <summary>
        /// Window state captured when Configure runs, restored on click when the click action
        /// matches none of the named states.
        /// </summary>
        static WindowState mainState;
        /// <summary>
        /// Set once the balloon has shown, so further state changes while in the tray show no new
        /// balloon; reset by OnTrayInteraction.
        /// </summary>
        public static bool IsNotified = false;
        static object balloonTitle = "";
        static object balloonText = "";
        static object trayText = "";
        static object trayIconSource = "";
        /// <summary>
        /// Balloon duration in seconds, turned into milliseconds when shown: 3 gives 3000.
        /// </summary>
        static double balloonTimeout = 3;
        static object balloonIcon = "";
        static object clickAction = "";
        static bool hideOnMinimize;
        /// <summary>
        /// When true, OnTrayInteraction returns at once, so clicks neither restore the window nor
        /// remove the icon.
        /// </summary>
        public static bool ShowInTray;
        #endregion
        #region Public Methods

        public static void Configure(object _main, object _balloonTitle, object _balloonText, object _trayText, object _trayIconSource, double _balloonTimeout, object _balloonIcon, object _clickAction, bool _hideOnMinimize, bool _showInTray)
        {
            main = _main;
            mainState = ((Window)main).WindowState;

            balloonTitle = _balloonTitle;
            balloonText = _balloonText;
            trayText = _trayText;
            trayIconSource = _trayIconSource;
            balloonTimeout = _balloonTimeout;
            balloonIcon = _balloonIcon;
            clickAction = _clickAction;
            hideOnMinimize = _hideOnMinimize;

            ShowInTray = _showInTray;

            // Unsubscribing before subscribing keeps repeated Configure calls from attaching the
            // handler twice.
            if (hideOnMinimize)
            {
                ((Window)main).StateChanged -= new EventHandler(NotifyMain_StateChanged);
                ((Window)main).StateChanged += new EventHandler(NotifyMain_StateChanged);
                return;
            }

            ((Window)main).WindowState = WindowState.Minimized;

            // Without hide-on-minimize, toTray stays true in the handler, so this call always
            // sends the window to the tray.
            NotifyMain_StateChanged(null, EventArgs.Empty);
        }

        #endregion
        #region Event Handlers

        static void NotifyMain_StateChanged(object sender, EventArgs e)
        {
            // Any earlier icon is detached and hidden before a new one is built, so only one icon
            // is on show.
            if (TrayController.TrayIcon != null)
            {
                TrayController.TrayIcon.MouseClick -= new System.Windows.Forms.MouseEventHandler(OnTrayInteraction);
                TrayController.TrayIcon.BalloonTipClicked -= new EventHandler(OnTrayInteraction);
                TrayController.TrayIcon.Visible = false;
                TrayController.TrayIcon.Icon = null;
                TrayController.TrayIcon = null;
            }

            TrayController.TrayIcon = new NotifyIcon();

            TrayController.TrayIcon.Icon = ReadIconFile(trayIconSource);

            TrayController.TrayIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(OnTrayInteraction);
            TrayController.TrayIcon.BalloonTipClicked += new EventHandler(OnTrayInteraction);

            // A tray tooltip holds at most 63 characters; a longer text or title is cut to fit.
            string tipText = (string)TrayController.trayText != "" ? (string)TrayController.trayText : ((Window)main).Title;
            TrayController.TrayIcon.Text = tipText?.Length > 63 ? tipText.Substring(0, 63) : tipText;

            // With hide-on-minimize only a minimized window goes to the tray; other states put the
            // window back in the taskbar and hide the icon.
            bool toTray = true;
            if (hideOnMinimize)
            {
                toTray = ((Window)main).WindowState == WindowState.Minimized;
            }

            ((Window)main).ShowInTaskbar = !toTray;
            TrayController.TrayIcon.Visible = toTray;

            if (!toTray || IsNotified)
            {
                return;
            }

            // An empty balloon text is replaced by the window title and stored in the field, so
            // later balloons reuse that title.
            if ((string)balloonText == "")
            {
                balloonText = ((Window)main).Title;
            }
            TrayController.TrayIcon.ShowBalloonTip((int)(balloonTimeout * 1000), (string)balloonTitle, (string)balloonText, GetToolTipIcon(balloonIcon));

            IsNotified = true;
        }

        public static void OnTrayInteraction(object sender, object e)
        {
            if (ShowInTray)
            {
                return;
            }

            string action = (string)clickAction;
            // Action strings pick a fixed state; any other value, including an empty one, falls
            // back to the state saved in Configure.
            if (action == "window_state")
            {
                ((Window)main).WindowState = WindowState.Normal;
            }
            else if (action == "window_min")
            {
                ((Window)main).WindowState = WindowState.Minimized;
            }
            else if (action == "window_max")
            {
                ((Window)main).WindowState = WindowState.Maximized;
            }
            else
            {
                ((Window)main).WindowState = mainState;
            }

            // Teardown happens only after the window state is set, and clearing IsNotified lets
            // the next trip to the tray show the balloon again.
            TrayController.TrayIcon.MouseClick -= new System.Windows.Forms.MouseEventHandler(OnTrayInteraction);
            TrayController.TrayIcon.BalloonTipClicked -= new EventHandler(OnTrayInteraction);
            TrayController.TrayIcon.Visible = false;
            TrayController.TrayIcon.Icon = null;
            TrayController.TrayIcon.Dispose();
            IsNotified = false;
            ((Window)main).ShowInTaskbar = true;
        }

        public static ToolTipIcon GetToolTipIcon(object iconName)
        {
            ToolTipIcon ss;
            switch ((string)iconName)
            {
                case "Error": ss = ToolTipIcon.Error; break;
                case "Info": ss = ToolTipIcon.Info; break;
                case "None": ss = ToolTipIcon.None; break;
                // Any name other than the three listed, including "Warning" or an empty string,
                // gives the warning icon.
                default: ss = ToolTipIcon.Warning; break;
            }
            return ss;
        }

        public static Icon ReadIconFile(object NotifyIconUrl)
        {
            byte[] bytes;
            MemoryStream ms;
            // An existing file with a .ico extension in any letter case is loaded straight from
            // disk.
            if (File.Exists((string)NotifyIconUrl) && Path.GetExtension((string)NotifyIconUrl).ToLower() == ".ico")
            {
                return new Icon(File.OpenRead((string)NotifyIconUrl));
            }
            // Otherwise the leading run of base64 characters, with any leading whitespace, is
            // taken and decoded as icon bytes.
            if (Regex.IsMatch((string)NotifyIconUrl, @"^\s*[a-zA-Z0-9/\=/\+]+"))
            {
                NotifyIconUrl = Regex.Match((string)NotifyIconUrl, @"^\s*[a-zA-Z0-9/\=/\+]+").Value;
                bytes = Convert.FromBase64String((string)NotifyIconUrl);
                ms = new MemoryStream(bytes, 0, bytes.Length);
                return new Icon(ms);
            }
            // When neither branch applies, for example for an empty string, the icon associated
            // with the entry assembly's file is used.
            return Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
        }
        #endregion
    }
}
