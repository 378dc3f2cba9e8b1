/*
 * Ends the whole process with exit code 0 when run, after the same activation check used by other
 * commands. It takes no parameters, and its result field is only set to an empty string, so
 * ReturnValueType reports String.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UBotPlugin;

namespace ExitCommands
{
    class ExitCommand : IUBotCommand
    {
        public void Execute(IUBotStudio uBotStudio, Dictionary<string, string> parameters)
        {
            if (Guards.UpdateManager.WarnIfNotActivated())
            {
                return;
            }
            // Environment.Exit stops the process at once, so nothing after this call in the
            // running script executes.
            Environment.Exit(0);
        }
        public string Category => "Flow Controls" + (this.GetType().GetInterface("IUBotCommand") == null ? " [Functions]" : "");

        public string CommandName => "sflow_closeallplayers";

        public string FunctionName => "sFlow_CloseAllPlayers";

        public object ReturnValue => lresult;

        public bool IsContainer => false;

        public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => _parameters;
        public UBotVersion UBotVersion => UBotVersion.x86;

		
        public UBotType ReturnValueType
        {
            get
            {
                string typeName = lresult.GetType().Name;
                if (typeName.Contains(typeof(int).Name)) return UBotType.Numeric;
                if (typeName.Contains(typeof(bool).Name)) return UBotType.Boolean;
                return UBotType.String;
            }
        }
        public ExitCommand()
        {
            // The parameter list stays empty, so the command shows no inputs.
            lresult = ""; _parameters = new List<UBotParameterDefinition>();
        }
        private object lresult;
        readonly List<UBotParameterDefinition> _parameters;
    }
}
