/*
 * Chooses one of three caller-supplied strings according to a true/false variable. The constructor
 * runs startup hooks and then registers four parameter definitions, each named by a string-table
 * id: a variable, a value for true, a value for false and a fallback. Execute looks up the same
 * ids in the dictionary it is given, reads the variable through the studio and stores the chosen
 * string in _returnValue. ReturnValue and ReturnValueType then expose that string.
 */
using System;
using System.Collections.Generic;

namespace BooleanSelectFunctions
{
    internal partial class BooleanSelectFunction : global::UBotPlugin.IUBotFunction
    {
        private object _returnValue;
        private readonly List<global::UBotPlugin.UBotParameterDefinition> _parameters;

        /// <summary>
        /// A static constructor runs once, before the first instance is created or any static
        /// member is used, so module initialization always comes before InvokeStartup in the
        /// instance constructor.
        /// </summary>
        static BooleanSelectFunction()
        {
            RunModuleInit();
        }

        public BooleanSelectFunction()
        {
            InvokeStartup();
            _returnValue = "";
            _parameters = new List<global::UBotPlugin.UBotParameterDefinition>();
            // This runs before any parameter definition is added, so it receives the instance
            // while _parameters is still empty.
            global::Startup.Bootstrapper.InitializeInstance(this);
            _returnValue = "";

            // The ids used for these names (16596, 16636, 16786, 16936) are the same keys Execute
            // reads back from its dictionary, so renaming one here without changing the other
            // breaks the lookup.
            _parameters.Add(new global::UBotPlugin.UBotParameterDefinition(GetString(16596), global::UBotPlugin.UBotType.UBotVariable));

            global::UBotPlugin.UBotParameterDefinition trueParameter = new global::UBotPlugin.UBotParameterDefinition(GetString(16636), global::UBotPlugin.UBotType.String);
            trueParameter.DefaultValue = GetString(16668);
            _parameters.Add(trueParameter);

            global::UBotPlugin.UBotParameterDefinition falseParameter = new global::UBotPlugin.UBotParameterDefinition(GetString(16786), global::UBotPlugin.UBotType.String);
            falseParameter.DefaultValue = GetString(16820);
            _parameters.Add(falseParameter);

            global::UBotPlugin.UBotParameterDefinition fallbackParameter = new global::UBotPlugin.UBotParameterDefinition(GetString(16936), global::UBotPlugin.UBotType.String);
            fallbackParameter.DefaultValue = GetString(16970);
            _parameters.Add(fallbackParameter);
        }

        public void Execute(global::UBotPlugin.IUBotStudio uBotStudio, Dictionary<string, string> parameters)
        {
            // An early return leaves _returnValue as it was, so ReturnValue still holds the result
            // of the previous run.
            if (global::Guards.UpdateManager.WarnIfNotActivated()) return;
            try
            {
                string variableValue = uBotStudio.GetVariable(parameters[global::StringResources.StringTable.Get(16596)]);

                // A null or empty variable goes straight to the fallback instead of reaching
                // bool.Parse, which would throw on it.
                if (string.IsNullOrEmpty(variableValue))
                {
                    _returnValue = parameters[global::StringResources.StringTable.Get(16936)];
                }

                else if (bool.Parse(variableValue))
                {
                    // bool.Parse ignores case and surrounding whitespace, so " TRUE " selects this
                    // branch and "false" selects the next one.
                    _returnValue = parameters[global::StringResources.StringTable.Get(16636)];
                }

                else
                {
                    _returnValue = parameters[global::StringResources.StringTable.Get(16786)];
                }
            }
            catch
            {
                // Any other text, such as "1" or "yes", makes bool.Parse throw FormatException, so
                // it ends up here with the fallback value, as does a failed dictionary lookup.
                _returnValue = parameters[global::StringResources.StringTable.Get(16936)];
            }
        }

        public string Category
        {
            get
            {
                // The suffix depends on whether GetInterface finds an interface with that name on
                // this type at run time.
                return GetString(11866) + (GetType().GetInterface(GetString(7318)) == null ? GetString(7372) : GetString(7348));
            }
        }

        public string CommandName
        {
            get
            {
                return GetString(17090);
            }
        }

        public string FunctionName
        {
            get
            {
                return GetString(17128);
            }
        }

        public object ReturnValue
        {
            get
            {
                return _returnValue;
            }
        }

        public bool IsHidden() => false;

        public IEnumerable<global::UBotPlugin.UBotParameterDefinition> ParameterDefinitions
        {
            get
            {
                return _parameters;
            }
        }

        public global::UBotPlugin.UBotVersion UBotVersion
        {
            get
            {
                return global::UBotPlugin.UBotVersion.Standard;
            }
        }

        public global::UBotPlugin.UBotType ReturnValueType
        {
            get
            {
                // The check looks at the name of the stored object's runtime type by substring and
                // tests the table match before the list match, so a name that contains both maps
                // to UBotTable.
                string typeName = _returnValue.GetType().Name;
                if (typeName.Contains(GetString(7500)))
                {
                    return global::UBotPlugin.UBotType.UBotTable;
                }
                if (typeName.Contains(GetString(7522)))
                {
                    return global::UBotPlugin.UBotType.UBotList;
                }
                return global::UBotPlugin.UBotType.String;
            }
        }

        internal static void InvokeStartup()
        {
            global::Startup.Bootstrapper.Initialize();
        }

        internal static string GetString(int id)
        {
            return global::StringResources.StringTable.Get(id);
        }

        internal static void RunModuleInit()
        {
            global::Bootstrap.ModuleInitializer.Initialize();
        }
    }
}
