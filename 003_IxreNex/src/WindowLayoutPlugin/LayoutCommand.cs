/*
 * Implements a UBot script command that shows or hides the main window's first canvas and its
 * context menu, and sets the canvas size. The constructor registers four string parameters.
 * Execute parses the chosen values into fields and calls Execute_Action, which moves itself onto
 * the UI dispatcher if needed and then applies visibility and size to the canvas and, when found,
 * a named grid. Failures are passed to the error reporter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UBotPlugin;

namespace WindowLayoutPlugin
{
    class LayoutCommand : IUBotCommand
    {
        object _ReturnValue = "";

        /// <summary>
        /// These hold the last parsed parameter values so that the parameterless Execute_Action,
        /// which is handed to the dispatcher as a delegate, can read them; each Execute call
        /// overwrites them.
        /// </summary>
        bool ShowCanvas = true;
        bool ShowContextMenu = true;
        string CanvasWidth = GetResourceString(10322);
        string CanvasHeight = GetResourceString(10322);

        readonly List<UBotParameterDefinition> _ParameterDefinitions = new List<UBotParameterDefinition>();

        /// <summary>
        /// Each parameter's name resource must be the same id that Execute uses as a dictionary
        /// key; the first two values feed bool.Parse, and the last two feed double.Parse when the
        /// canvas is shown.
        /// </summary>
        public LayoutCommand()
        {
            var p1 = new UBotParameterDefinition(GetResourceString(19898), UBotType.String);
            p1.Options = new string[] { GetResourceString(7086), GetResourceString(7098) };
            p1.DefaultValue = GetResourceString(7086);
            _ParameterDefinitions.Add(p1);

            var p2 = new UBotParameterDefinition(GetResourceString(19922), UBotType.String);
            p2.Options = new string[] { GetResourceString(7086), GetResourceString(7098) };
            p2.DefaultValue = GetResourceString(7086);
            _ParameterDefinitions.Add(p2);

            var p3 = new UBotParameterDefinition(GetResourceString(19960), UBotType.String);
            p3.Options = new string[] { GetResourceString(19974), GetResourceString(10322) };
            p3.DefaultValue = GetResourceString(19974);
            _ParameterDefinitions.Add(p3);

            var p4 = new UBotParameterDefinition(GetResourceString(19984), UBotType.String);
            p4.Options = new string[] { GetResourceString(19974), GetResourceString(20000), GetResourceString(10322) };
            p4.DefaultValue = GetResourceString(20000);
            _ParameterDefinitions.Add(p4);
        }

        static string GetResourceString(int id)
        {
            return StringResources.StringTable.Get(id);
        }

        /// <param name="studio">Represents the UBotStudio used to send the commands in the executed script.</param>
        /// <param name="parameters">Contains the values for the parameters defined for the method.</param>
        public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
        {
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;
            try
            {
                // A missing key, or text that bool.Parse or later double.Parse rejects, throws
                // here and is reported by the catch below; fields assigned before the failure keep
                // their new values.
                ShowCanvas = bool.Parse(parameters[StringResources.StringTable.Get(19898)]);
                ShowContextMenu = bool.Parse(parameters[StringResources.StringTable.Get(19922)]);
                CanvasWidth = parameters[StringResources.StringTable.Get(19960)];
                CanvasHeight = parameters[StringResources.StringTable.Get(19984)];
                Execute_Action();
            }
            catch (Exception exc)
            {
                global::ErrorReporter.ErrorReporter.Report(this, exc, "", true);
            }
        }

        void Execute_Action()
        {
            // make sure operation runs in UI thread
            if (Application.Current.Dispatcher.CheckAccess() == false)
            {
                // Invoke runs this same method synchronously on the UI thread, where CheckAccess
                // passes, so the recursion goes only one level deep; an exception thrown there
                // comes back through Invoke.
                Application.Current.Dispatcher.Invoke(Execute_Action);
                return;
            }
            var windowMainGrid = Application.Current.MainWindow.FindName(GetResourceString(20010)) as Grid;
            // Takes the first Canvas in the visual-descendant sequence; ElementAt throws if there
            // is none.
            var canvas = ZipTextUtilities.UtilityHelpers.GetVisualDescendants<Canvas>(Application.Current.MainWindow).ElementAt(0);
            canvas.ContextMenu.Visibility = ShowContextMenu ? Visibility.Visible : Visibility.Collapsed;
            if (ShowCanvas)
            {
                canvas.Visibility = Visibility.Visible;
                // With the invariant culture a period is the decimal separator, so "640.5" gives
                // 640.5 on any locale; the grid gets the same size only if the name lookup found
                // it.
                canvas.Width = double.Parse(CanvasWidth, CultureInfo.InvariantCulture);
                if (windowMainGrid != null)
                    windowMainGrid.Width = double.Parse(CanvasWidth, CultureInfo.InvariantCulture);
                canvas.Height = double.Parse(CanvasHeight, CultureInfo.InvariantCulture);
                if (windowMainGrid != null)
                    windowMainGrid.Height = double.Parse(CanvasHeight, CultureInfo.InvariantCulture);
            }
            else
            {
                // Hiding collapses the canvas and also sets its size and the grid's size to zero.
                canvas.Visibility = Visibility.Collapsed;
                canvas.Width = 0d;
                if (windowMainGrid != null)
                    windowMainGrid.Width = 0d;
                canvas.Height = 0d;
                if (windowMainGrid != null)
                    windowMainGrid.Height = 0d;
            }
        }

        public string Category
        {
            get
            {
                // The suffix depends on whether this class implements an interface with the
                // resource-named name; GetInterface returns null when it does not.
                return GetResourceString(20036) + (GetType().GetInterface(GetResourceString(7318)) == null ? GetResourceString(7372) : GetResourceString(7348));
            }
        }

        public string CommandName
        {
            get { return GetResourceString(20070); }
        }

        public string FunctionName
        {
            get { return GetResourceString(20114); }
        }

        public object GetStoredValue()
        {
            return _ReturnValue;
        }

        public bool IsContainer
        {
            get { return false; }
        }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            get { return _ParameterDefinitions; }
        }

        public UBotVersion UBotVersion
        {
            get { return UBotVersion.Standard; }
        }

        public UBotType GetParameterType()
        {
            // The type is chosen by substring match on the stored value's runtime type name; the
            // table check comes first, so a name matching both counts as a table, and anything
            // else is a string.
            string typeName = _ReturnValue.GetType().Name;
            if (typeName.Contains(GetResourceString(7500)))
                return UBotType.UBotTable;
            if (typeName.Contains(GetResourceString(7522)))
                return UBotType.UBotList;
            return UBotType.String;
        }
    }
}
