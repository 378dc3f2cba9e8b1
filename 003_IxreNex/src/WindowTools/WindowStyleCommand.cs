/*
 * Switches the host's main WPF window between a borderless, fixed-size style and a bordered,
 * resizable one. Execute parses the options into the shared toggle field and queues
 * ApplyWindowStyle on the dispatcher, which reads that field when it runs. Parse failures go to
 * the error reporter. storedValue stays an empty string, so GetValueType reports String.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using UBotPlugin;

namespace WindowTools {
    class WindowStyleCommand : IUBotCommand {

        private object storedValue;

        private bool toggle; 

        private readonly List<UBotParameterDefinition> parameters;  

        public WindowStyleCommand() {
            parameters = new List<UBotParameterDefinition>();
            storedValue = ""; 
            parameters.Add(new UBotParameterDefinition("Toggle", UBotType.String) { Options = new[] { "TRUE", "FALSE" }, DefaultValue = "TRUE" });
            parameters.Add(new UBotParameterDefinition("Show", UBotType.String) { Options = new[] { "TRUE", "FALSE" }, DefaultValue = "FALSE" });
        }

        public void Execute(IUBotStudio instance, Dictionary<string, string> parts) {

            if(Guards.UpdateManager.WarnIfNotActivated()) return;  

            try {

                // bool.Parse accepts TRUE or FALSE in any letter case and throws on other text,
                // which the catch reports. toggle is set before queuing because ApplyWindowStyle
                // reads the field later.
                toggle = bool.Parse(parts["Toggle"].Trim());
                var show = bool.Parse(parts["Show"]);
                // When Show is false, nothing changes if the process name is ubotstudio, compared
                // case-insensitively. In any other process the style is applied whatever Show
                // says.
                if (!show && Process.GetCurrentProcess().ProcessName.ToLower() == "ubotstudio") {
                    return;  
                }
                // BeginInvoke queues the change on the UI thread, which owns the main window, so
                // Execute returns before the style is applied.
                Application.Current.Dispatcher.BeginInvoke(new Action(ApplyWindowStyle), new object[0]);

            }
            catch (Exception ex) {
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }

        }

        public string Category
        {
            get { return "Studio Function" + (GetType().GetInterface("IUBotSkriptFunction") != null ? "" : ""); }  

        }

        public string CommandName => "Toggle Sidebar";

        public object GetStoredValue() {  
            return storedValue;   
        }

        public bool IsContainer => false; 
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions => parameters;


        public string FunctionName => "Studio.ToggleSidebar"; 
        public UBotVersion UBotVersion => UBotVersion.Standard; 

        public UBotType GetValueType() { 
            string value = storedValue.GetType().Name;
            if (value.Contains("Boolean"))
                return UBotType.Boolean;
            if (value.Contains("Double"))
                return UBotType.Decimal;

            return UBotType.String;

        }

        #region My code

        private void ApplyWindowStyle() {  
            if (toggle) {
                Application.Current.MainWindow.WindowStyle = WindowStyle.None;
                Application.Current.MainWindow.ResizeMode = ResizeMode.NoResize;
            }
            else {
                Application.Current.MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                Application.Current.MainWindow.ResizeMode = ResizeMode.CanResize;
            }
        }


        #endregion
    }
}
