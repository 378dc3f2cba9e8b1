/*
 * Builds a text function for the UBot plugin host: the constructor registers two option
 * parameters, Execute reads them from the values dictionary and stores a string in string_result,
 * and ReturnValue and ReturnValueType then report that stored string. When the second parameter is
 * "Yes", each character of the first is turned into its numeric code and wrapped by
 * CommonLib.GenerateCharacter. Otherwise the first parameter's text is kept as it is. ReturnValue
 * reflects only the most recent Execute call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Guards;
using StringResources;
using UBotPlugin;

namespace TextFunctions
{
    class TextTransformFunction : IUBotFunction
    {
        /// <summary>
        /// Starts empty and is overwritten by each Execute that gets past the activation check.
        /// </summary>
        string string_result;
        readonly List<UBotPlugin.UBotParameterDefinition> upd;
        public TextTransformFunction()
        {
            string_result = "";
            upd = new List<UBotParameterDefinition>();
            upd.Add(new UBotParameterDefinition("آدرس", UBotType.String) { Options = new string[] { "Alphabetic", "Numeric", "Alphanumeric", "Alphanumeric with underscore", "Email Address", "IPv4" }, DefaultValue = "Alphabetic" });
            upd.Add(new UBotParameterDefinition("دسترآ ددحprepared", UBotType.String) { Options = new string[] { "Yes", "No" }, DefaultValue = "Yes" });
        }

        public void Execute(IUBotStudio studio, Dictionary<string, string> values)
        {
            // When WarnIfNotActivated returns true nothing is done, so string_result keeps its
            // previous value.
            if (UpdateManager.WarnIfNotActivated()) { }
            else
            {
                // Indexing throws KeyNotFoundException if the host omits either parameter name.
                string getType = values["آدرس"];
                string prepared = values["دسترآ ددحprepared"];
                if (prepared == "Yes")
                {
                    List<string> sb = new List<string>();
                    // Convert.ToInt32 on a char gives its UTF-16 code, so "IPv4" yields 73, 80,
                    // 118 and 52, each wrapped by GenerateCharacter and then concatenated.
                    sb.AddRange(from c in getType select CommonLib.GenerateCharacter(Convert.ToInt32(c)));
                    string_result = string.Join("", sb);
                }
                else
                {
                    // Every case, including default, stores the text it matched, so the result
                    // equals getType.
                    switch (getType)
                    {
                        case "Alphabetic":
                            string_result = "Alphabetic";
                            break;
                        case "Numeric":
                            string_result = "Numeric";
                            break;
                        case "Alphanumeric":
                            string_result = "Alphanumeric";
                            break;
                        case "Email Address":
                            string_result = "Email Address";
                            break;
                        case "IPv4":
                            string_result = "IPv4";
                            break;
                        case "Alphanumeric with underscore":
                            string_result = "Alphanumeric with underscore";
                            break;
                        default:
                            string_result = getType;
                            break;
                    }
                }
            }
        }

        public bool IsHidden()
        {
            return false;
        }

        #region IUBotFunction Members

        public string Category
        {
            get
            {
                // The category suffix depends on whether the runtime type implements an interface
                // named IUBotStudio.
                var cascadeType = this.GetType().GetInterface("IUBotStudio");
                if (cascadeType == null)
                    return StringTable.Get(20036) + "mXparser";
                else
                    return StringTable.Get(20036) + "Template Functions";
            }
        }

        public string CommandName
        {
            get
            {
                return "دسترآrandomGet";
            }
        }

        public string FunctionName
        {
            get
            {
                return "دسترآ";
            }
        }
        public object ReturnValue
        {
            get
            {
                return string_result;
            }
        }

        public UBotType ReturnValueType
        {
            get
            {
                // For a string this name is "String", which contains neither marker, so
                // UBotType.String is returned.
                string type = string_result.GetType().Name;

                if (type.Contains("دسترآ"))
                    return UBotType.UBotList;
                else if (type.Contains("دسترآringSt"))
                    return UBotType.UBotVariable;
                else
                    return UBotType.String;
            }
        }

        public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions
        {
            // Returns the list itself, not a copy.
            get { return upd; }
        }

        public UBotVersion UBotVersion => UBotVersion.Standard;

        #endregion
    }

    static class CommonLib
    {
        public static string GenerateCharacter(int counter)
        {
            // Places the number between two string table entries, so 78 becomes entry 21448, then
            // "78", then entry 21456.
            return StringTable.Get(21448) + counter + StringTable.Get(21456);
        }
    }
}
