/*
 * Generates script text instead of acting: a WindowDelta call for a window title and X/Y values,
 * then a left click on the resulting rectangle. Execute stores that text in returnValue, which
 * ReturnValue and ReturnValueType expose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UBotPlugin;

namespace TextFunctions
{
    class WindowDeltaClickFunction : IUBotFunction
    {
        private Object returnValue;  

        private readonly List<UBotParameterDefinition> parameters;  

        public WindowDeltaClickFunction()
        {
            returnValue = ""; 
            parameters = new List<UBotParameterDefinition>();
            parameters.Add(new UBotParameterDefinition("Title", UBotType.String) { DefaultValue = "" });  
            parameters.Add(new UBotParameterDefinition("X", UBotType.String) { DefaultValue = "80" });  
            parameters.Add(new UBotParameterDefinition("Y", UBotType.String) { DefaultValue = "80" });  
        }

        public void Execute(IUBotStudio instance, Dictionary<string, string> parts)
        {
            if (Guards.UpdateManager.WarnIfNotActivated()) return;  

            // The locals are crossed, and the string below writes Y before X, so the X part still
            // comes first: X=80, Y=120 gives WindowDelta("80", "120", ...).
            var X = parts["Y"];
            var Y = parts["X"];
            var title = parts["Title"];
            returnValue = "Rectangle delta = win.run.WindowDelta(\"" + Y + "\", \"" + X + "\", windowTitle: \"" + title + "\");\nMouse.Click(delta, Mouse.MouseKey.left);";
        }

        public string Category
        {
            // Both ternary branches append an empty string, so the category is always "Studio
            // Function".
            get { return "Studio Function" + (GetType().GetInterface("IUBotSkriptFunction") != null ? "" : ""); }  
        }


        public string CommandName => "Window Delta Click"; 

        public string FunctionName => "Studio.WindowDeltaClick";  

        public object ReturnValue => returnValue; 

        public bool IsContainer() => false;  

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions => parameters; 

        public UBotVersion UBotVersion => UBotVersion.Standard; 

        public UBotType ReturnValueType
        {
            get
            {
                // returnValue only ever holds a string here, so this returns UBotType.String.
                String typeName = returnValue.GetType().Name;

                if (typeName.Contains("Double")) {
                    return UBotType.Decimal;
                }

                if (typeName.Contains("Boolean")) {
                    return UBotType.Boolean;
                }

                return UBotType.String;
            }
        }

    }
}
