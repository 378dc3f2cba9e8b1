/*
 * Implements a UBot plugin command that changes the host application's WPF main window: it can
 * maximize, minimize, hide, show, pin or unpin on top, activate, or save and later restore its
 * WindowState. The host reads the metadata properties and the parameter list built in the
 * constructor, then calls Execute with the chosen option strings. Execute queues the window change
 * on the WPF dispatcher and returns without waiting for it. The saved state lives in a static
 * field, so a save made through one instance is what a restore through any other instance applies.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;
using System.Windows;
using System.Linq;
using System.Diagnostics;

namespace WindowStateCommands
{
    internal class WindowStateCommand : IUBotCommand, IDisposable
    {
        #region Properties

        public string Category
        {
            // The suffix is added only when the runtime type implements an interface whose name is
            // TaskAttribute, looked up by name through GetInterface.
            get { return "Window Actions"+(this.GetType().GetInterface("TaskAttribute") != null? " (Activities Only)":""); }
        }

        public string CommandName
        {
            get { return "Set Ubot Window State"; }
        }

        public string FunctionName
        {
            get { return "SetWindowState"; }
        }


        public bool IsContainer
        {
            get { return false; }
        }

        public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions
        {
            get { return ParameterDefinitionList; }
        }

        public UBotVersion UBotVersion
        {
            get { return UBotPlugin.UBotVersion.Developer; }
        }

        public object GetValue()
        {
            return returnValue;
        }

        /// <summary>
        /// Maps the return value's runtime type name by substring: names containing "Int32" give
        /// Number, names containing "Boo" give Boolean, and anything else gives String. Because
        /// returnValue is only ever set to an empty string, this yields String.
        /// </summary>
        public UBotType GetParameterType()
        {
            var type = returnValue.GetType().Name;

            if (type.Contains("Int32"))
                return UBotType.Number;

            if (type.Contains("Boo"))
                return UBotType.Boolean;
            else return UBotType.String;
        }


        #endregion

        #region Fields

        /// <summary>
        /// Initialized once when the class is first used, so it keeps the title the process had at
        /// that moment.
        /// </summary>
        public static object MainWindowTitle = Process.GetCurrentProcess().MainWindowTitle;
        private object returnValue;
        private Process process;
        /// <summary>
        /// Holds the state captured by "Save Window State". Until a save happens it keeps the enum
        /// default, Normal, so a restore with no prior save sets the window to Normal.
        /// </summary>
        private static System.Windows.WindowState windowState;
        private readonly List<UBotPlugin.UBotParameterDefinition> ParameterDefinitionList = new List<UBotPlugin.UBotParameterDefinition>();
        #endregion

        #region Constructor

        public WindowStateCommand()
        {
            returnValue = "";
            process = Process.GetCurrentProcess();
            InitializeParameterDefinitions();
        }

        #endregion

        #region Methods
        private void InitializeParameterDefinitions()
        {
            // These option strings must match the literals compared in Execute exactly. Any other
            // value matches no branch, and the command then does nothing.
            ParameterDefinitionList.Add(new UBotPlugin.UBotParameterDefinition("Window State", UBotType.String)
            {
                DefaultValue = "",
                Options = new string[] { "Bring to Front", "Activate", "Always on Top", "Always on Bottom",
                    "Maximized", "Minimized", "Normal", "Hide", "Show", "Save Window State", "Restore Window State"}
            });

            ParameterDefinitionList.Add(new UBotPlugin.UBotParameterDefinition("Activate On Mode", UBotType.String)
            {
                DefaultValue = "Any",
                Options = new string[] { "Windows Mode Only", "Any" }
            });
        }

        public void Execute(UBotPlugin.IUBotStudio activity, Dictionary<string, string> inputs)
        {
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;

            try
            {
                // This is true only for the exact string "Any".
                bool isActivityMode = inputs["Activate On Mode"] == "Any";

                // Skips the command only when the option is "Windows Mode Only" and the current
                // process name is "chrome", compared case-insensitively.
                if (!isActivityMode && Process.GetCurrentProcess().ProcessName.ToLower() == "chrome")
                    return;


                // If a key is missing, the dictionary indexer throws, and the catch below reports
                // the exception.
                var SpecialWindowOption = inputs["Window State"];

                // BeginInvoke runs the lambda later on the UI thread. Exceptions thrown inside it
                // are therefore not caught by this try block.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Window window = Application.Current.MainWindow;

                    // Save and restore return early, so they never reach the switch below.
                    if (SpecialWindowOption == "Save Window State")
                    {
                        windowState = window.WindowState;
                        return;
                    }

                    if (SpecialWindowOption == "Restore Window State")
                    {
                        window.WindowState = windowState;
                        return;
                    }

                    switch (SpecialWindowOption)
                    {
                        case "Maximized":
                            window.WindowState = WindowState.Maximized;
                            break;
                        case "Minimized":
                            window.WindowState = WindowState.Minimized;
                            break;
                        case "Normal":
                            window.WindowState = WindowState.Normal;
                            break;
                        case "Hide":
                            window.Hide();
                            break;
                        case "Show":
                            window.Show();
                            break;
                        case "Bring to Front":
                            // Setting Topmost to true and then to false raises the window above
                            // the others without leaving it pinned on top.
                            window.Topmost = true;
                            window.Topmost = false;
                            break;
                        case "Always on Top":
                            window.Topmost = true;
                            break;
                        case "Always on Bottom":
                            window.Topmost = false;
                            break;
                        case "Activate":
                            // Marks the window to take focus when it is next shown, then activates
                            // it now.
                            window.ShowActivated = true;
                            window.Activate();
                            break;
                    }
                }));
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        /// <summary>
        /// Releases the Process obtained in the constructor. Setting the field to null makes any
        /// later call do nothing.
        /// </summary>
        public void Dispose()
        {
            if (process != null)
            {
                process.Dispose();
                process = null;
            }
        }
        #endregion


    }
}
