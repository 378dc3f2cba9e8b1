/*
 * Implements a plugin command for the host studio that reads four numeric limits, checks that each
 * minimum does not exceed its maximum, and applies them as size constraints on the running
 * application's main WPF window. The constructor registers four string parameters whose defaults
 * come from the first screen's working area. Execute reads them back by the same string-table
 * keys, so those keys must stay in step. The window changes are marshalled to the UI thread
 * through the application dispatcher and retried until the window reports the requested limits,
 * with small static wrappers doing each cast and property access.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Forms;
using UBotPlugin;

namespace WindowSizeLimits
{
    class WindowSizeCommand : IUBotCommand
    {
        /// <summary>
        /// Target value handed to the host. It is set only to an empty string here, so
        /// GetTargetType classifies it by the String type's name.
        /// </summary>
        object returnValue;
        /// <summary>
        /// These limits are shared by Execute, which parses them from parameters, and
        /// ApplySizeLimits, which reads them on the UI thread. The constructor values are replaced
        /// whenever Execute gets past its early returns.
        /// </summary>
        int minWidth;
        int minHeight;
        int maxWidth;
        int maxHeight;
        readonly List<UBotParameterDefinition> parameterDefinitions;

        public WindowSizeCommand()
        {
            InitializeRuntime();

            returnValue = "";
            minWidth = 500;
            minHeight = 500;
            maxWidth = 500;
            maxHeight = 500;

            parameterDefinitions = new List<UBotParameterDefinition>();

            // Parameters are registered in the same order as the keys Execute reads. Defaults use
            // Screen.AllScreens[0], so each minimum and maximum starts at that screen's
            // working-area size, for example 1920 by 1040 when the taskbar takes 40 pixels of a
            // 1920x1080 display.
            parameterDefinitions.Add(new UBotParameterDefinition(StringResources.StringTable.Get(21462), UBotType.String)
            {
                DefaultValue = Screen.AllScreens[0].WorkingArea.Size.Width
            });

            parameterDefinitions.Add(new UBotParameterDefinition(StringResources.StringTable.Get(21498), UBotType.String)
            {
                DefaultValue = Screen.AllScreens[0].WorkingArea.Size.Height
            });

            parameterDefinitions.Add(new UBotParameterDefinition(StringResources.StringTable.Get(21536), UBotType.String)
            {
                DefaultValue = Screen.AllScreens[0].WorkingArea.Size.Width
            });

            parameterDefinitions.Add(new UBotParameterDefinition(StringResources.StringTable.Get(21572), UBotType.String)
            {
                DefaultValue = Screen.AllScreens[0].WorkingArea.Size.Height
            });
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            // Stops before any parameter is read when the activation check reports a warning.
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;

            try
            {
                // Skips the whole command when the lower-cased current process name equals a
                // string-table entry.
                if (System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower() ==
                    StringResources.StringTable.Get(7228))
                    return;

                // A missing key throws KeyNotFoundException and non-numeric text makes
                // Convert.ToInt32 throw. Both land in the catch below and are reported, and any
                // fields assigned before the failure keep their new values.
                minWidth = Convert.ToInt32(parameters[StringResources.StringTable.Get(21462)]);
                minHeight = Convert.ToInt32(parameters[StringResources.StringTable.Get(21498)]);
                maxWidth = Convert.ToInt32(parameters[StringResources.StringTable.Get(21536)]);
                maxHeight = Convert.ToInt32(parameters[StringResources.StringTable.Get(21572)]);
                // Each check shows its message and returns before the window is touched. Equal
                // values pass and pin that dimension: a minimum and maximum width of 800 fixes the
                // window at 800 wide.
                if (minWidth > maxWidth)
                {
                    System.Windows.Forms.MessageBox.Show(StringResources.StringTable.Get(21610));
                    return;
                }

                if (minHeight > maxHeight)
                {
                    System.Windows.Forms.MessageBox.Show(StringResources.StringTable.Get(21778));
                    return;
                }
                // Invoke runs ApplySizeLimits synchronously on the dispatcher thread, because WPF
                // window properties must be set from the thread that owns the window. Execute
                // waits until it finishes.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(ApplySizeLimits));
            }
            catch (Exception exception)
            {
                ErrorReporter.ErrorReporter.Report(this, exception, "", true);
            }
        }

        public string Category
        {
            get
            {
                // Joins a base category string with one of two suffixes. GetInterface returns null
                // when this type does not implement the interface named by the string-table entry,
                // and that case picks the first suffix.
                return (string) ConcatStrings(StringResources.StringTable.Get(7254),
                    AreSameType(GetObjectType(this).GetInterface(StringResources.StringTable.Get(7318)), null) ? StringResources.StringTable.Get(7372) : StringResources.StringTable.Get(7348));
            }
        }

        public string CommandName
        {
            get
            {
                return StringResources.StringTable.Get(21950);
            }
        }

        public string FunctionName
        {
            get
            {
                return StringResources.StringTable.Get(22012);
            }
        }

        public object GetTarget()
        {
            return returnValue;
        }

        public bool IsContainer
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            get
            {
                return parameterDefinitions;
            }
        }

        public UBotVersion UBotVersion
        {
            get
            {
                return UBotVersion.Developer;
            }
        }

        public UBotType GetTargetType()
        {
            // The runtime type's simple name is checked against two string-table markers in order:
            // the first match maps to a list, the second to a variable, and no match to a string.
            string typeName = (string) GetMemberName(returnValue.GetType());

            if (ContainsText(typeName, StringResources.StringTable.Get(7500)))
                return UBotType.UBotList;

            if (ContainsText(typeName, StringResources.StringTable.Get(7522)))
                return UBotType.UBotVariable;

            return UBotType.String;
        }

        void ApplySizeLimits()
        {
            // Makes up to 1000 attempts. An attempt returns once the window reports minimums at
            // least and maximums at most the requested values. An exception, such as a failed cast
            // to Window while no main window exists yet, waits through Delay(100) before the next
            // attempt; an attempt that finishes without passing the check starts the next one at
            // once.
            for (int i = 0; i < 1000; i++)
            {
                try
                {
                    var window = (Window) GetMainWindow(GetCurrentApplication());

                    // Width and Height are set to the minimums before the Min and Max limits. WPF
                    // clamps the window's actual size to those limits.
                    SetWidth(window, minWidth);
                    SetHeight(window, minHeight);
                    SetMinHeight(window, minHeight);
                    SetMinWidth(window, minWidth);
                    SetMaxHeight(window, maxHeight);
                    SetMaxWidth(window, maxWidth);

                    if (GetMinHeight(window) >= minHeight &&
                        GetMaxHeight(window) <= maxHeight &&
                        GetMinWidth(window) >= minWidth &&
                        GetMaxWidth(window) <= maxWidth)
                        return;
                }
                catch (Exception)
                {
                    Delay(100);
                }
            }
        }

        static WindowSizeCommand()
        {
            // The type initializer runs module setup once, before the first instance constructor
            // or static member use.
            InitializeStatics();
        }

        internal static void InitializeRuntime()
        {
            Startup.Bootstrapper.Initialize();
        }

        internal static Type GetObjectType(object a)
        {
            return a.GetType();
        }

        internal static bool AreSameType(Type a, Type b)
        {
            return a == b;
        }

        internal static object ConcatStrings(object a, object b)
        {
            return (string) a + (string) b;
        }

        internal static object GetMemberName(object a)
        {
            return ((System.Reflection.MemberInfo) a).Name;
        }

        internal static bool ContainsText(object a, object b)
        {
            return ((string) a).Contains((string) b);
        }

        internal static object GetCurrentApplication()
        {
            return System.Windows.Application.Current;
        }

        internal static object GetMainWindow(object a)
        {
            return ((System.Windows.Application) a).MainWindow;
        }

        /// <summary>
        /// Each wrapper casts the window to FrameworkElement, whose size properties are doubles, so
        /// the int limits widen without loss.
        /// </summary>
        internal static void SetWidth(object a, double b)
        {
            ((FrameworkElement) a).Width = b;
        }

        internal static void SetHeight(object a, double b)
        {
            ((FrameworkElement) a).Height = b;
        }

        internal static void SetMinHeight(object a, double b)
        {
            ((FrameworkElement) a).MinHeight = b;
        }

        internal static void SetMinWidth(object a, double b)
        {
            ((FrameworkElement) a).MinWidth = b;
        }

        internal static void SetMaxHeight(object a, double b)
        {
            ((FrameworkElement) a).MaxHeight = b;
        }

        internal static void SetMaxWidth(object a, double b)
        {
            ((FrameworkElement) a).MaxWidth = b;
        }

        internal static double GetMinHeight(object a)
        {
            return ((FrameworkElement) a).MinHeight;
        }

        internal static double GetMaxHeight(object a)
        {
            return ((FrameworkElement) a).MaxHeight;
        }

        internal static double GetMinWidth(object a)
        {
            return ((FrameworkElement) a).MinWidth;
        }

        internal static double GetMaxWidth(object a)
        {
            return ((FrameworkElement) a).MaxWidth;
        }

        internal static void Delay(int a)
        {
            // Pause used between failed attempts. ApplySizeLimits passes 100.
            ZipTextUtilities.UtilityHelpers.RunTimedLoop(a);
        }

        internal static void InitializeStatics()
        {
            Bootstrap.ModuleInitializer.Initialize();
        }
    }
}
