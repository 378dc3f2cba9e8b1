/*
 * Builds, as its return value, a text snippet of two script calls. The first is init_Bitmap with a
 * cleaned image path, and the second is init_DefineVariable naming the chosen "Return?" option and
 * reading the bitmap result. Execute strips quotes from the path and ensures a ".png" ending. It
 * skips building the snippet when disabled inside the ubotstudio process. ReturnValueType inspects
 * whatever _result holds at that moment.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;

namespace ScriptFunctions
{

    class ScriptWrapperFunction : IUBotFunction
    {
        //Declare any variables/objects here
        object _result = "";


        //Constructor
        public ScriptWrapperFunction()
        {
            _parameterDefinitions.Add(new UBotParameterDefinition("Ubot Image Path", UBotPlugin.UBotType.String));
            // Path options come from the string table. The empty default means a path must be
            // typed or picked.
            _parameterDefinitions[0].Options = new string[] { GetString(15390), GetString(15688) };
            _parameterDefinitions[0].DefaultValue = "";
            _parameterDefinitions.Add(new UBotParameterDefinition("Return?", UBotPlugin.UBotType.String));
            // The chosen option text is inserted verbatim as the first argument of
            // init_DefineVariable.
            _parameterDefinitions[1].Options = new string[] { "Image Path", "Bitmap Location", "Bitmap Image", "Image Width", "Image Height", "Image Size (Width, Height)","Ubot Image Path", GetString(15464)};
            _parameterDefinitions[1].DefaultValue = "Image Path";
            _parameterDefinitions.Add(new UBotParameterDefinition("Enable", UBotPlugin.UBotType.String));
            _parameterDefinitions[2].Options = new string[] { "True", "False" };
            // With the default "False", running inside ubotstudio produces no snippet unless this
            // is set to True.
            _parameterDefinitions[2].DefaultValue = "False";


            //Clear Results
            _result = "";
        }

        //void Execute will be executed when users run their command
        public void Execute(IUBotStudio _studio, Dictionary<String, String> _parameters)
        {
            if (Guards.UpdateManager.WarnIfNotActivated()) return;

            try
            {
                // Every double quote is removed because the path is later embedded inside a quoted
                // argument. For example, "C:\a\pic" becomes C:\a\pic.
                string imagePath = System.Text.RegularExpressions.Regex.Replace(_parameters["Ubot Image Path"], "[\"]", "");
                string valueToReturn = _parameters["Return?"];
                // bool.Parse accepts only true or false, in any case. Other text throws, and that
                // is caught and reported below.
                bool isEnabled = bool.Parse(_parameters["Enable"]);

                // The process name is lowercased before comparing. Outside that process, the
                // snippet is built even when disabled. On this early return, _result keeps its
                // previous value, initially "".
                if (!isEnabled && System.Diagnostics.Process.GetCurrentProcess().ProcessName.ToLower() == "ubotstudio")
                    return;

                // The check is case-sensitive, so "pic.PNG" becomes "pic.PNG.png".
                if (!imagePath.EndsWith(".png"))
                    imagePath += ".png";

                // For path pic and option Image Path this yields {init_Bitmap ("pic.png",
                // "migcropimage_frombitmap_return")} {init_DefineVariable ("Image Path",
                // "[cvAPI.migcropimage_frombitmap_return[""]]")}, since each doubled quote in a
                // verbatim string is one quote.
                _result = @"{init_Bitmap (""" + imagePath + @""", ""migcropimage_frombitmap_return"")} {init_DefineVariable (""" + valueToReturn + @""", ""[cvAPI.migcropimage_frombitmap_return[""""]]"")}";
            }
            catch (Exception ex)
            {
                // After an error, _result is left as it was before this call.
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        static string GetString(int id)
        {
            return StringResources.StringTable.Get(id);
        }



        //Interface's Class's Properties 
        public string Category
        {
            get
            {
                return "Automation" +
                                (this.GetType().GetInterface("IUBotCommand") != null ? "@Command" : "@Function");
            }
        }
        public string CommandName { get { return "Set Mig Crop Image From Bitmap"; } }
        public string FunctionName { get { return "Set_Mig_Crop_Image_From_Bitmap"; } }
        public object ReturnValue { get { return _result; } }
        public bool IsVisible { get { return false; } }
        private readonly List<UBotParameterDefinition> _parameterDefinitions = new List<UBotParameterDefinition>();
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions { get { return _parameterDefinitions; } }
        public UBotVersion UBotVersion { get { return UBotVersion.V5; } }

        /// <summary>
        /// While _result holds the snippet or "", this reports UBotType.String.
        /// </summary>
        public UBotType ReturnValueType
        {
            get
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
}
