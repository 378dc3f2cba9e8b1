/*
 * Runs a script supplied either as literal text or, when the first parameter names an existing
 * file, as text read from a zip archive using the second parameter as the key. The text is split
 * with one regex pattern from the string table. Each match is trimmed and run through the studio
 * in order, and then whatever text is left after removing every match is run last. Parameter names
 * come from LookupString both when the parameters are declared and when they are read, so the
 * constructor and Execute must use the same ids. _result is never reassigned from "", so the
 * return value stays an empty string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UBotPlugin;

namespace ScriptCommands
{
    class FileScriptCommand : IUBotCommand
    {
        //Declare any variables/objects here
        object _result = "";


        //Constructor
        public FileScriptCommand()
        {
            _parameterDefinitions.Add(new UBotParameterDefinition(LookupString(15996), UBotPlugin.UBotType.String));
            // The empty first option matches the empty default, so nothing is preselected for the
            // source.
            _parameterDefinitions[0].Options = new string[] { "", LookupString(9148), LookupString(16028) };
            _parameterDefinitions[0].DefaultValue = "";
            _parameterDefinitions.Add(new UBotParameterDefinition(LookupString(16106), UBotPlugin.UBotType.String));
            _parameterDefinitions[1].Options = new string[] { "", LookupString(9148), LookupString(16126) };
            _parameterDefinitions[1].DefaultValue = "";
        }

        //void Execute will be executed when users run their command
        public void Execute(IUBotStudio _studio, Dictionary<String, String> _parameters)
        {
            // When the activation guard reports true, nothing is read or run.
            if (Guards.UpdateManager.WarnIfNotActivated()) return;

            try
            {
                string source = _parameters[LookupString(15996)];
                // Only the key is trimmed. The source is used as typed, so surrounding spaces make
                // File.Exists fail and the text is treated as a literal script.
                string archiveKey = _parameters[LookupString(16106)].Trim();
                string script = File.Exists(source) ? ZipTextUtilities.UtilityHelpers.ReadTextFromZipFile(source, archiveKey) : source;

                // Matches keep their order in the script and are trimmed before running.
                string[] blocks = new Regex(LookupString(16188)).Matches(script)
                    .Cast<Match>()
                    .Select(match => match.Value.Trim())
                    .ToArray();
                // The same pattern removes every match. The remainder is run even if it ends up
                // empty.
                string remainder = Regex.Replace(script, LookupString(16188), "").Trim();

                foreach (string block in blocks)
                {
                    _studio.RunScript(block);
                }
                // The remainder always runs after all matched blocks, wherever those blocks
                // appeared in the script.
                _studio.RunScript(remainder);
            }
            catch (Exception ex)
            {
                // Any failure, including a parameter name missing from the dictionary or an
                // unreadable archive, is reported here instead of propagating.
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        static string LookupString(int id)
        {
            return StringResources.StringTable.Get(id);
        }


        //Interface's Class's Properties 
        public string Category
        {
            get
            {
                // The interface check makes this "Automation@Command" for this class.
                return "Automation" +
                                (this.GetType().GetInterface("IUBotCommand") != null ? "@Command" : "@Function");
            }
        }
        public string CommandName { get { return LookupString(16238); } }
        public string FunctionName { get { return LookupString(16258); } }
        public object GetReturnValue() { return _result; }
        public bool IsContainer { get { return false; } }
        private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions { get { return _parameterDefinitions; } }
        public UBotVersion UBotVersion { get { return UBotVersion.V5; } }

        /// <summary>
        /// Since _result always holds "", this returns UBotType.String.
        /// </summary>
        public UBotType GetReturnValueType()
        {
            string resultType = "";
            if (_result != null)
                resultType = _result.GetType().ToString();

            if (resultType.Contains("System.String"))
                return UBotType.String;
            else if (resultType.Contains("System.Boolean"))
                return UBotType.Bool;
            else
                return UBotType.Int;
        }
    }
}
