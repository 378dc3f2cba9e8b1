/*
 * Sets the host application's main window title from the command's single string parameter.
 * Execute checks activation, stores the studio and parameters, and reads the title into a static
 * field. It then queues the assignment on the WPF dispatcher. The other members describe the
 * command to the host, using StringTable text looked up by numeric id.
 */
using Guards;
using StringResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using UBotPlugin;

namespace WindowTitleCommands
{
    class SetTitleCommand : IUBotCommand
    {
        #region Members

        private object returnValue;

        /// <summary>
        /// Static, so every instance shares the studio from the most recent Execute call.
        /// </summary>
        public static object Studio;

        public Dictionary<string, string> Parameters;

        /// <summary>
        /// Shared by all instances and read by the queued action only when it runs, so an Execute
        /// that runs before the dispatcher reaches an earlier action changes the title both actions
        /// apply.
        /// </summary>
        public static object Title;

        private readonly List<UBotParameterDefinition> parameterDefinitions;

        #endregion Members

        #region Constructors

        public SetTitleCommand()
        {
            this.returnValue = "";
            this.parameterDefinitions = new List<UBotParameterDefinition>();
            // Declares the single parameter, keyed by string 22154, which is the key Execute
            // reads.
            this.parameterDefinitions.Add(new UBotParameterDefinition(GetString(22154), UBotType.String));
        }

        #endregion Constructors

        #region Methods

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            if (UpdateManager.WarnIfNotActivated())
            {
                return;
            }
            Studio = ubotStudio;
            Parameters = parameters;
            try
            {
                // A missing key throws KeyNotFoundException; the catch reports it and no title
                // change is queued.
                Title = parameters[StringTable.Get(22154)];
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Application.Current.MainWindow.Title = (string)Title;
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
                // The base category gets one of two suffixes, depending on whether this type
                // implements the interface named by string 7318.
                return GetString(9240) + ((GetType().GetInterface(GetString(7318)) == null) ? GetString(7372) : GetString(7348));
            }
        }

        public string CommandName
        {
            get { return GetString(22176); }
        }

        public string FunctionName
        {
            get { return GetString(22204); }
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

        #endregion Methods

        static SetTitleCommand()
        {
            // Gives Title an empty string before any instance exists.
            Title = "";
        }

        internal static string GetString(int id)
        {
            return StringTable.Get(id);
        }
    }
}
