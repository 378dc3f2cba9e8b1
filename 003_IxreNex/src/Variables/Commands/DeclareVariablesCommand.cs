/*
 * Creates empty script variables, lists or tables from a single "Create" parameter separated by
 * commas or "||". The kind of each item is chosen from the marker characters in its trimmed name.
 * Execute reads that parameter, splits it, and calls the host's SetVariable, SetList or SetTable
 * for each recognised name. Errors, including a missing "Create" key, go to the error reporter
 * instead of being thrown. GetValue always yields the empty string set in the constructor.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;

namespace Variables.Commands
{
    class DeclareVariablesCommand : IUBotCommand
    {
        private object returnValue;
        private readonly List<UBotParameterDefinition> parameterDefinitions;

        public DeclareVariablesCommand()
        {
            returnValue = "";
            parameterDefinitions = new List<UBotParameterDefinition>();
            // The name "Create" must match the key Execute reads from parameters.
            parameterDefinitions.Add(new UBotParameterDefinition("Create", UBotType.String));
        }

        public void Execute(IUBotStudio briroTia, Dictionary<string, string> parameters)
        {
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;

            try
            {
                string input = parameters["Create"];
                // Both separators can be mixed: "$a, @b||Null t" yields "$a", " @b" and "Null t".
                // RemoveEmptyEntries drops empty pieces between adjacent separators, but a
                // whitespace-only piece survives, trims to "" and matches no branch.
                string[] entries = input.Split(new string[] { "||", "," }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string entry in entries)
                {
                    string name = entry.Trim();
                    // The tests run in order, so a name holding both "$" and "@" becomes a
                    // variable. A name with none of "$", "@" or "Null" is skipped without notice.
                    if (name.Contains("$"))
                    {
                        briroTia.SetVariable(name, string.Empty);
                    }
                    else if (name.Contains("@"))
                    {
                        briroTia.SetList(name, new List<string>());
                    }
                    else if (name.Contains("Null"))
                    {
                        // The table is created with zero rows and zero columns.
                        briroTia.SetTable(name, new string[0, 0]);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorReporter.ErrorReporter.Report(this, e, "", true);
                return;
            }
        }

        /// <summary>
        /// Adds " - Custom" only when the runtime type implements an interface named
        /// IUBotCustomLoader.
        /// </summary>
        public string Category
        {get { return "Data: Lists & Dictionaries" + (GetType().GetInterface("IUBotCustomLoader") == null ? "" : " - Custom"); }}

        public string CommandName
        {get { return "CreateVariableorList"; }}

        public string FunctionName
        {get { return ""; }}
        public object GetValue()
        {
            return returnValue;
        }

        public bool IsContainer
        {get { return false; }}

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {get { return parameterDefinitions; }}

        public UBotVersion UBotVersion
        {get { return UBotVersion.Standard; }}

        public UBotType GetValueType()
        {
            // returnValue stays "", so this resolves to UBotVariable.
            string typeName = returnValue.GetType().Name;
            if (typeName.Contains("List"))
            {
                return UBotType.UBotList;
            }
            else if (typeName.Contains("String"))
            {
                return UBotType.UBotVariable;
            }
            return UBotType.String;
        }
    }
}
