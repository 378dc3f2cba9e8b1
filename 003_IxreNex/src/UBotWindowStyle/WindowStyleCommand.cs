/*
 * Defines a plugin command that lets a script change the border style of the host application's
 * main window. The constructor builds one string parameter whose four options come from the string
 * table, with the first option as the default. Execute reads the chosen option into a field and
 * queues ApplyWindowStyle on the WPF dispatcher. ApplyWindowStyle maps that option to a
 * WindowStyle value and then tries to start a window drag. All user-facing names and comparison
 * values are fetched through LookupString by numeric id.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using UBotPlugin;

namespace UBotWindowStyle
{
    internal partial class WindowStyleCommand : IUBotCommand
    {
        /// <summary>
        /// Initialized to an empty string; returned by GetStoredValue and inspected by
        /// ResolveValueType.
        /// </summary>
        private object returnValue;
        /// <summary>
        /// Holds the selected option between Execute and the dispatched ApplyWindowStyle call.
        /// </summary>
        private string windowStyle;
        private readonly List<UBotParameterDefinition> parameterDefinitions;

        public WindowStyleCommand()
        {
            parameterDefinitions = new List<UBotParameterDefinition>();
            global::Startup.Bootstrapper.InitializeInstance(this);
            // The parameter's key is the same looked-up string Execute uses to read the
            // dictionary, so the two ids must stay equal.
            var parameter = new UBotParameterDefinition(LookupString(7832), UBotType.String)
            {
                Options = new string[4] { LookupString(7846), LookupString(7890), LookupString(7934), LookupString(7960) }
            };
            parameter.DefaultValue = LookupString(7846);
            parameterDefinitions.Add(parameter);
            returnValue = "";
        }

        public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
        {
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;
            try
            {
                // A missing key throws here, and the exception goes to the error reporter instead
                // of queuing any work.
                windowStyle = parameters[LookupString(7832)];
                // BeginInvoke queues the change on the UI thread and returns at once, so Execute
                // finishes before the style is applied.
                Application.Current.Dispatcher.BeginInvoke(new Action(this.ApplyWindowStyle), new object[0]);
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        public string Category
        {
            get
            {
                // Chooses one of two suffixes depending on whether this type implements the
                // interface named by the looked-up string.
                return LookupString(7254) + (this.GetType().GetInterface(LookupString(7318)) == null ? LookupString(7372) : LookupString(7348));
            }
        }

        public string CommandName
        {
            get
            {
                return LookupString(7972);
            }
        }

        public string FunctionName
        {
            get
            {
                return LookupString(8000);
            }
        }

        public object GetStoredValue()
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
                return UBotVersion.Standard;
            }
        }

        public UBotType ResolveValueType()
        {
            // Matching is by substring of the runtime type name. The list check runs first, and
            // any unmatched name is treated as String.
            string str = returnValue.GetType().Name;
            if (str.Contains(LookupString(7500)))
                return UBotType.UBotList;
            if (str.Contains(LookupString(7522)))
                return UBotType.UBotVariable;
            return UBotType.String;
        }

        private void ApplyWindowStyle()
        {
            try
            {
                // This option is the only one that also sets AllowsTransparency. An unrecognised
                // value leaves the style unchanged.
                if (windowStyle == LookupString(7960))
                {
                    Application.Current.MainWindow.WindowStyle = WindowStyle.None;
                    Application.Current.MainWindow.AllowsTransparency = true;
                }
                else if (windowStyle == LookupString(7846))
                {
                    Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                }
                else if (windowStyle == LookupString(7890))
                {
                    Application.Current.MainWindow.WindowStyle = WindowStyle.ThreeDBorderWindow;
                }
                else if (windowStyle == LookupString(7934))
                {
                    Application.Current.MainWindow.WindowStyle = WindowStyle.ToolWindow;
                }
            }
            catch
            {
            }
            // Runs in its own try so a failure here cannot undo or block the style change above.
            // Any exception in either block is discarded.
            try
            {
                Application.Current.MainWindow.DragMove();
            }
            catch (Exception)
            {
            }
        }

        internal static string LookupString(int id)
        {
            return StringResources.StringTable.Get(id);
        }
    }
}
