/*
 * Turns off resizing of the host application's main window; the command takes no parameters.
 * Execute checks activation and the current process name, then queues the change on the WPF
 * dispatcher. The other members describe the command to the host, with text looked up by numeric
 * id from StringTable.
 */
using Guards;
using StringResources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using UBotPlugin;

namespace WindowResizeCommands
{
    class DisableResizeCommand : IUBotCommand
    {
        /// <summary>
        /// Set to an empty string and returned by GetArgumentValue; ResolveUBotType inspects its
        /// runtime type.
        /// </summary>
        private object returnValue;
        private readonly List<UBotParameterDefinition> parameterDefinitions;
        #region IUBotCommand Members

        public DisableResizeCommand()
        {
            this.returnValue = "";
            this.parameterDefinitions = new List<UBotParameterDefinition>();
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            // A true result ends the command before any other step runs.
            if (UpdateManager.WarnIfNotActivated())
            {
                return;
            }
            try
            {
                // Only the process name is lowercased before comparing; when it equals the
                // looked-up string, the window is left unchanged.
                if (Process.GetCurrentProcess().ProcessName.ToLower() == StringTable.Get(7228))
                {
                    return;
                }
                // BeginInvoke queues the assignment to run later on the UI thread, so the try
                // covers only the checks and the queueing.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Application.Current.MainWindow.ResizeMode = ResizeMode.NoResize;
                }));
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
                // Appends one of two suffixes to the base category, picked by whether this type
                // implements the interface named by string 7318.
                return GetString(7254) + ((GetType().GetInterface(GetString(7318)) == null) ? GetString(7372) : GetString(7348));
            }
        }

        public string CommandName
        {
            get { return GetString(22076); }
        }

        public string FunctionName
        {
            get { return GetString(22114); }
        }

        public object GetArgumentValue()
        {
            return this.returnValue;
        }

        public bool IsContainer
        {
            get { return false; }
        }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            get { return this.parameterDefinitions; }
        }

        public UBotVersion UBotVersion
        {
            get { return UBotVersion.Studio2; }
        }

        public UBotType ResolveUBotType()
        {
            // The bool match is tested before the int match; any other type name maps to String.
            string typeName = this.returnValue.GetType().Name;
            if (typeName.Contains(GetString(7500)))
            {
                return UBotType.Bool;
            }
            if (typeName.Contains(GetString(7522)))
            {
                return UBotType.Int;
            }
            return UBotType.String;
        }

        #endregion IUBotCommand Members

        internal static string GetString(int id)
        {
            return StringTable.Get(id);
        }
    }
}
