/*
 * Reads whether the tray is notified by copying TrayController.IsNotified into the static
 * IsVisible field, which ReturnValue then exposes. Because the field is static, every instance
 * returns the value from the last Execute by any instance. Before any Execute it returns false,
 * the default.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;
using App.TrayMinimizer;
using Guards;
using StringResources;

namespace PluginFunctions
{
    class TrayStateFunction : UBotPlugin.IUBotFunction
    {
        public static bool IsVisible;

        private readonly List<UBotParameterDefinition>
        _parameterDefinitions = new List<UBotParameterDefinition>();
        
        public void Execute(IUBotStudio uBotStudio, Dictionary<string, string> parameters)
        {
        	
        	// When this returns early, IsVisible keeps its previous value.
        	if (UpdateManager.WarnIfNotActivated()) return;
            try
            {
                IsVisible = TrayController.IsNotified;
            }
            catch
            {
                // If reading the tray state throws, the function reports false.
                IsVisible = false;
            }
        }
        
        public string Category
        {
            get
            {
                return StringTable.Get(9240) + (this.GetType().GetInterface(StringTable.Get(7318)) != null ? StringTable.Get(7348) : StringTable.Get(7372));
            }
        }
        public string CommandName
        {
            get { return StringTable.Get(9822); }
        }
        public string FunctionName
        {
            get { return StringTable.Get(9884); }
        }
        public object ReturnValue
        {
            get { return IsVisible; }
        }
        public bool IsContainer
        {
            get { return false; }
        }
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            get { return this._parameterDefinitions; }
        }
        public UBotVersion UBotVersion
        {
            get { return UBotVersion.Standard; }
        }
        public UBotType ReturnValueType
        {
            get
            {
                // IsVisible is a bool, so its type name is always the same. The kind returned
                // therefore depends only on how that fixed name compares with the two table
                // entries.
                var typeName = IsVisible.GetType().Name;
                if (typeName.Contains(StringTable.Get(7500)))
                    return UBotType.UBotTable;
                if (typeName.Contains(StringTable.Get(7522)))
                    return UBotType.UBotList;
                return UBotType.String;
            }
        }
    }
}
