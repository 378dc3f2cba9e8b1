/*
 * Implements a UBot command that shows a system-tray balloon notification. The constructor
 * declares six string parameters, and Execute reads their values from the host's dictionary and
 * fills in defaults for the title and message. Execute then queues ShowNotification on the WPF
 * dispatcher. ShowNotification reuses the application's tray icon when one exists; otherwise it
 * creates its own NotifyIcon, kept in the static ActiveTrayIcon and wired so that a click on the
 * icon or its balloon calls DisposeTrayIcon. The small static helpers below wrap the casts,
 * property sets and event subscriptions these steps use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using UBotPlugin;

namespace TrayNotifications
{
    class BalloonTipCommand : IUBotCommand
    {
        /// <summary>
        /// Set only to the empty string in the constructor; GetDefaultValue returns it and
        /// GetValueKind inspects its runtime type.
        /// </summary>
        object returnValue;
        /// <summary>
        /// These fields are written by Execute and read later by ShowNotification on the dispatcher
        /// thread, so they hold whatever the most recent Execute stored when the queued call
        /// finally runs.
        /// </summary>
        object title;
        object message;
        object toolTipText;
        object iconType;
        object iconPath;
        double timeoutSeconds;
        /// <summary>
        /// Static, so it is shared by every instance: it holds either the application's own tray
        /// icon or the last icon this class created.
        /// </summary>
        public static NotifyIcon ActiveTrayIcon;

        private readonly List<UBotParameterDefinition> parameterDefinitions;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BalloonTipCommand()
        {
            // Runs before the first LookupString call so the string table lookups below have their
            // host set up.
            InitializeHost();
            returnValue = "";

            this.parameterDefinitions = new List<UBotParameterDefinition>();
            // The DefaultValue here also serves as a "not set" marker: Execute replaces a title
            // equal to it (or empty) with this parameter's single Options entry.
            parameterDefinitions.Add(new UBotParameterDefinition((string)LookupString(9948), UBotType.String) { Options = new[] { (string)LookupString(11048) }, DefaultValue = LookupString(10050) });
            parameterDefinitions.Add(new UBotParameterDefinition((string)LookupString(10070), UBotType.String) { Options = new[] { (string)LookupString(11132) }, DefaultValue = LookupString(10050) });
            parameterDefinitions.Add(new UBotParameterDefinition((string)LookupString(10168), UBotType.String) { Options = new[] { (string)LookupString(10186) }, DefaultValue = "" });
            // The timeout is kept as text and only converted by Double.Parse in Execute, so a
            // non-numeric default or entry fails there.
            parameterDefinitions.Add(new UBotParameterDefinition((string)LookupString(10284), UBotType.String) { DefaultValue = LookupString(10328) });
            // Four icon options; the default is the second of them.
            parameterDefinitions.Add(new UBotParameterDefinition((string)LookupString(10380), UBotType.String) { Options = new[] { (string)LookupString(7960), (string)LookupString(10420), (string)LookupString(10432), (string)LookupString(2532) }, DefaultValue = LookupString(10420) });
            parameterDefinitions.Add(new UBotParameterDefinition((string)LookupString(10566), UBotType.String) { DefaultValue = LookupString(10050) });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(IUBotStudio a, Dictionary<string, string> b)
        {
            // When the check returns true, nothing is read and no balloon is shown.
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;

            try
            {
                // A missing key makes the indexer throw KeyNotFoundException, which the catch
                // below reports instead of showing anything.
                title = b[StringResources.StringTable.Get(9948)];
                message = b[StringResources.StringTable.Get(10070)];
                toolTipText = b[StringResources.StringTable.Get(10168)];
                // Double.Parse uses the current culture; text such as "abc" throws
                // FormatException, so later fields keep their previous values and no notification
                // is queued.
                timeoutSeconds = Double.Parse(b[StringResources.StringTable.Get(10284)]);
                iconType = b[StringResources.StringTable.Get(10380)];
                iconPath = b[StringResources.StringTable.Get(10566)];
                // Example: if the title arrives empty or equal to the marker default, it becomes
                // the Options text of the first parameter; any other text is kept unchanged.
                if (string.IsNullOrEmpty((string)title) || (string)title == StringResources.StringTable.Get(10050))
                {
                    title = StringResources.StringTable.Get(11048);
                }
                if (string.IsNullOrEmpty((string)message) || (string)message == StringResources.StringTable.Get(10050))
                {
                    message = StringResources.StringTable.Get(11132);
                }

                // BeginInvoke returns at once, so Execute finishes before the balloon appears, and
                // exceptions thrown inside ShowNotification are not caught by the catch below.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(ShowNotification));
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        #region private
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DisposeTrayIcon(object a, object b)
        {
            // The (object, object) signature fits both MouseEventHandler and EventHandler through
            // delegate parameter contravariance, and removal with a fresh delegate works because
            // delegates compare by target and method.
            UnsubscribeMouseClick(ActiveTrayIcon, new MouseEventHandler(DisposeTrayIcon));
            UnsubscribeBalloonTipClicked(ActiveTrayIcon, new EventHandler(DisposeTrayIcon));
            SetTrayVisible(ActiveTrayIcon, false);
            SetTrayIcon(ActiveTrayIcon, null);
            // Acts on the static ActiveTrayIcon rather than the sender, so it tears down whichever
            // icon is current when the click arrives.
            DisposeComponent(ActiveTrayIcon);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNotification()
        {
            // When the application's icon is used, no click handlers are attached, so clicking it
            // never disposes it.
            if (App.TrayMinimizer.TrayController.TrayIcon != null)
            {
                ActiveTrayIcon = App.TrayMinimizer.TrayController.TrayIcon;
            }
            else
            {
                // A previously created icon is detached, hidden and emptied before a new one
                // replaces it.
                if (ActiveTrayIcon != null)
                {
                    UnsubscribeMouseClick(ActiveTrayIcon, new MouseEventHandler(DisposeTrayIcon));
                    UnsubscribeBalloonTipClicked(ActiveTrayIcon, new EventHandler(DisposeTrayIcon));
                    SetTrayVisible(ActiveTrayIcon, false);
                    SetTrayIcon(ActiveTrayIcon, null);
                    ActiveTrayIcon = null;
                }

                ActiveTrayIcon = new NotifyIcon();
                SubscribeMouseClick(ActiveTrayIcon, new MouseEventHandler(DisposeTrayIcon));
                SubscribeBalloonTipClicked(ActiveTrayIcon, new EventHandler(DisposeTrayIcon));
                // Made visible here so the balloon shown below has an icon to appear from.
                SetTrayVisible(ActiveTrayIcon, true);
            }

            SetTrayIcon(ActiveTrayIcon, ToIcon(iconPath));
            SetTrayText(ActiveTrayIcon, toolTipText);
            // Seconds are converted to milliseconds and truncated by the int cast, e.g. 2.5 gives
            // 2500 and 0.0015 gives 1.
            ShowBalloon(ActiveTrayIcon, (int)(timeoutSeconds * 1000d), title, message, ConvertToToolTipIcon(iconType));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static BalloonTipCommand()
        {
            // Runs once, before the first instance is created or any static member is used, so it
            // precedes InitializeHost.
            InitializePlugin();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeHost()
        {
            Startup.Bootstrapper.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(int id)
        {
            return StringResources.StringTable.Get(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDefaultValue(object definition, object value)
        {
            ((UBotParameterDefinition)definition).DefaultValue = value;
        }
        #endregion

        /// <summary>
        /// The name of the command category. This value is used to group commands in the toolbox.
        /// </summary>
        public string Category
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // GetInterface returns null when the type lacks an interface of that name, so the
                // prefix is joined with the first suffix in that case and with the second
                // otherwise.
                return (string)ConcatStrings(LookupString(9240), AreTypesEqual(GetObjectType(this).GetInterface((string)LookupString(7318)), null) ? LookupString(7372) : LookupString(7348));
            }
        }

        /// <summary>
        /// The visible name of the command
        /// </summary>
        public string CommandName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)LookupString(11288); }
        }

        /// <summary>
        /// The shorter command name that will be used as function name in the target code
        /// </summary>
        public string FunctionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)LookupString(11344); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetDefaultValue()
        {
            return returnValue;
        }

        /// <summary>
        /// Indicates whether the command is a container that can have child commands
        /// </summary>
        public bool IsContainer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// The parameter definitions that can be used when executing the command
        /// </summary>
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            // Returns the list itself, not a copy.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.parameterDefinitions; }
        }

        public UBotVersion UBotVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return UBotVersion.Standard; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UBotType GetValueKind()
        {
            String typeName = null;

            // Since returnValue is only ever the empty string here, the name examined is "String";
            // which return is taken depends on the looked-up fragments.
            typeName = (string)GetMemberName(returnValue.GetType());

            // Checks run in order and the first match wins; with no match the kind falls back to
            // String.
            if (StringContains(typeName, LookupString(7500)))
            {
                return UBotType.TrueFalse;
            }
            if (StringContains(typeName, LookupString(7522)))
            {
                return UBotType.Number;
            }

            return UBotType.String;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UnsubscribeMouseClick(object notifyIcon, object handler)
        {
            ((NotifyIcon)notifyIcon).MouseClick -= (MouseEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UnsubscribeBalloonTipClicked(object notifyIcon, object handler)
        {
            ((NotifyIcon)notifyIcon).BalloonTipClicked -= (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrayVisible(object notifyIcon, bool visible)
        {
            ((NotifyIcon)notifyIcon).Visible = visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrayIcon(object notifyIcon, object icon)
        {
            ((NotifyIcon)notifyIcon).Icon = (Icon)icon;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeComponent(object component)
        {
            ((Component)component).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetObjectType(object value)
        {
            return value.GetType();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreTypesEqual(Type left, Type right)
        {
            // Two nulls compare equal, which is how Category detects a missing interface.
            return left == right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            // string.Concat treats a null argument as empty.
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object member)
        {
            return ((MemberInfo)member).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringContains(object text, object value)
        {
            // string.Contains compares ordinally and is case-sensitive.
            return ((string)text).Contains((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeMouseClick(object notifyIcon, object handler)
        {
            ((NotifyIcon)notifyIcon).MouseClick += (MouseEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeBalloonTipClicked(object notifyIcon, object handler)
        {
            ((NotifyIcon)notifyIcon).BalloonTipClicked += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToIcon(object path)
        {
            // Receives iconPath unchanged, including the marker default when the user left that
            // parameter alone.
            return App.TrayMinimizer.TrayController.ReadIconFile(path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTrayText(object notifyIcon, object text)
        {
            ((NotifyIcon)notifyIcon).Text = (string)text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ToolTipIcon ConvertToToolTipIcon(object iconName)
        {
            // The icon parameter's text is passed through as is; mapping it to a ToolTipIcon is
            // left to TrayController.
            return App.TrayMinimizer.TrayController.GetToolTipIcon(iconName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowBalloon(object notifyIcon, int timeout, object tipTitle, object tipText, ToolTipIcon tipIcon)
        {
            ((NotifyIcon)notifyIcon).ShowBalloonTip(timeout, (string)tipTitle, (string)tipText, tipIcon);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializePlugin()
        {
            Bootstrap.ModuleInitializer.Initialize();
        }
    }
}
