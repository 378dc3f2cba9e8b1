/*
 * Registers a UBot command with one "Hide" option that shows or collapses a Grid named
 * UBotWaitingForm in the host's main window. Execute parses the option into the hide field, then
 * queues ApplyVisibility on the application dispatcher, which reads that field later on the UI
 * thread. Errors raised while parsing or queueing go to the error reporter instead of propagating.
 */
namespace GridVisibilityPlugin
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using UBotPlugin;
    using System.Collections.Generic;
    using System.ComponentModel;

    internal class GridVisibilityCommand : global::UBotPlugin.IUBotCommand
    {
        /// <summary>
        /// Never reassigned here, so GetReturnValue returns an empty string and GetReturnValueType
        /// reports Unknown.
        /// </summary>
        object returnValue = "";
        /// <summary>
        /// Execute writes this and the queued ApplyVisibility reads it later, so the value applied
        /// is whatever the latest Execute stored before the dispatcher ran.
        /// </summary>
        bool hide = false;
        readonly List<UBotParameterDefinition> parameters = new List<UBotParameterDefinition>();

        public GridVisibilityCommand()
        {
            var def = new UBotParameterDefinition("Hide", global::UBotPlugin.UBotType.String);
            // Offering only "False" and "True" lets the value go straight to bool.Parse.
            def.Options = new[] { "False", "True" };
            def.DefaultValue = "False";
            this.parameters.Add(def);
        }
        public void Execute(IUBotStudio proceso, Dictionary<string, string> args)
        {
            // Returns with no effect when the guard call returns true.
            if (global::Guards.UpdateManager.WarnIfNotActivated()) return;
            try
            {
                // In a process named studiomodern, in any letter case, the command does nothing.
                if (Process.GetCurrentProcess().ProcessName.ToLower() == "studiomodern") return;
                // bool.Parse accepts only true or false in any casing; a missing key or other text
                // throws and is reported below.
                this.hide = bool.Parse(args["Hide"].Trim());
                // BeginInvoke does not wait, so Execute returns before the visibility changes.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(this.ApplyVisibility), new object[] { });
            }
            catch (Exception ex)
            {
                global::ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        private void ApplyVisibility()
        {
            Grid elemento = System.Windows.Application.Current.MainWindow.FindName("UBotWaitingForm") as Grid;
            // Nothing changes if no element has that name or it is not a Grid; Collapsed also
            // frees its layout space.
            if (elemento != null) elemento.Visibility = hide ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        public global::System.String Category
        {
            get
            {
                // The suffix depends only on whether this type implements an interface named
                // IntelliSenseExtender.
                return "System,Window"
 + (this.GetType().GetInterface("IntelliSenseExtender") == null ? "\u0023" : "\u0023\u0023\u0023"
);
            }
        }

        public global::System.String CommandName
        {
            get
            {
                return "Hide UBot Waiting Form";
            }
        }

        public object GetReturnValue()
        {
            return returnValue;
        }

        public System.String FunctionName
        {
            get
            {
                return "Hide_UBot_Waiting_Form";
            }
        }

        public System.Boolean IsContainer
        {
            get
            {
                return false;
            }
        }

        public global::System.Collections.Generic.IEnumerable<global::UBotPlugin.UBotParameterDefinition> ParameterDefinitions
        {
            get
            {
                return this.parameters;
            }
        }
        public global::UBotPlugin.UBotType GetReturnValueType()
        {
            var typeName = default(string);
            while (true) {
                // The type is matched by name; for the initial empty string the name is "String",
                // so the first pass returns Unknown.
                typeName = returnValue.GetType().Name;
                if (typeName.Contains("Boolean"))
                {
                    return global::UBotPlugin.UBotType.Boolean;
                }

                return global::UBotPlugin.UBotType.Unknown;
            }
        }

        public global::UBotPlugin.UBotVersion UBotVersion => global::UBotPlugin.UBotVersion.Developer;
    }
}
