/*
 * A uBot plugin function that evaluates two comparisons with UtilityHelpers.EvaluateComparison and
 * joins their results with "und" (AND) or "oder" (OR), giving the text "True" or "False". The
 * parameter names declared in the constructor are also the keys Execute reads from the dictionary.
 * Execute stores its result in a field, and ReturnValue reads that field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UBotPlugin;

namespace BooleanLogicPlugins
{
    class BooleanComparisonFunction : IUBotFunction
    {
        private object _returnValue;
        private readonly List<UBotParameterDefinition> _parameterDefinitions;

        public BooleanComparisonFunction()
        {
            _parameterDefinitions = new List<UBotParameterDefinition>();
            // Starts as an empty string so ReturnValueType can call GetType before Execute has
            // run.
            _returnValue = "";
            _parameterDefinitions.Add(new UBotParameterDefinition("Bitte WörterbuchName Eingeben", UBotType.String));
            // The chosen option text is passed unchanged to EvaluateComparison as its operator
            // argument.
            _parameterDefinitions.Add(new UBotParameterDefinition("Operation 1", UBotType.String) { Options = new string[] { "Größer", "Größer Gleich", "Gleich", "Verschieden", "Kleiner", "Kleiner gleich", "und", "oder" }, DefaultValue = "" });
            _parameterDefinitions.Add(new UBotParameterDefinition("Vergleich 1", UBotType.String));

            // The default is empty. Unless "und" or "oder" is picked, neither branch below runs
            // and the previous return value is kept.
            _parameterDefinitions.Add(new UBotParameterDefinition("Trenn_Anweisung", UBotType.String) { Options = new string[] { "und", "oder" }, DefaultValue = "" });
            _parameterDefinitions.Add(new UBotParameterDefinition("WörterbuchTyp 2", UBotType.String));
            _parameterDefinitions.Add(new UBotParameterDefinition("Operation 2", UBotType.String) { Options = new string[] { "Größer", "Größer Gleich", "Gleich", "Verschieden", "Kleiner", "Kleiner gleich", "und", "oder" }, DefaultValue = "" });
            _parameterDefinitions.Add(new UBotParameterDefinition("Vergleich 2", UBotType.String));
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            // When the guard returns true, the method exits without changing _returnValue.
            if (Guards.UpdateManager.WarnIfNotActivated()) { return; }
            try
            {
                string wbname = parameters["Bitte WörterbuchName Eingeben"];
                string oper1 = parameters["Operation 1"];
                string vergleich1 = parameters["Vergleich 1"];
                string trennung = parameters["Trenn_Anweisung"];
                string wbtyp2 = parameters["WörterbuchTyp 2"];
                string oper2 = parameters["Operation 2"];
                string vergleich2 = parameters["Vergleich 2"];
                // Both comparisons are computed before they are joined, so neither one is skipped
                // by short-circuiting.
                bool OP1 = ZipTextUtilities.UtilityHelpers.EvaluateComparison(oper1, wbname, vergleich1);
                bool OP2 = ZipTextUtilities.UtilityHelpers.EvaluateComparison(oper2, wbtyp2, vergleich2);

                if (trennung == "und")
                    _returnValue = (OP1 && OP2).ToString();
                else if (trennung == "oder")
                    _returnValue = (OP1 || OP2).ToString();
            }
            catch (Exception)
            {
                // Any exception, including a key missing from parameters, gives "False".
                _returnValue = "False";
            }
        }
        /// <summary>
        /// Reflection picks the suffix: "Aktivität" if the type implements an interface named
        /// IUBotActivity, otherwise "Funktion".
        /// </summary>
        public string Category => "Wörterbuch " + (this.GetType().GetInterface("IUBotActivity") == null ? "Funktion" : "Aktivität");

        public string CommandName => "And_Or_Dictionary_Key";

        public string FunctionName => "And_or_Key_iSojJWWnImlsOjuwQK";
        public object ReturnValue => _returnValue;
        public bool IsEnabled()
        {
        return false;
        }
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions => _parameterDefinitions;

        public UBotVersion UBotVersion => UBotVersion.Standard;

        public UBotType ReturnValueType
        {
            get
            {
                // Every assignment in this class stores a string, so the getter returns
                // UBotType.String. For example, "True" has the type name "String".
                string returnType = _returnValue.GetType().Name;

                if (returnType.Contains("List`1"))
                { return UBotType.List; }
                if (returnType.Contains("Dictionary`2"))
                { return UBotType.Dictionary; }
                return UBotType.String;
            }
        }
    }
}
