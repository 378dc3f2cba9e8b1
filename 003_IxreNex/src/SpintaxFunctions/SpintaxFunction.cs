/*
 * Replaces randomly chosen alternatives into a text. Execute takes the input and a pattern,
 * temporarily swaps three substrings inside every match of a fixed table regex for substitutes,
 * and then calls Spin. Spin repeatedly finds the first match of the pattern, removes its first and
 * last character, splits the rest on '|' and puts one randomly chosen piece in its place until
 * nothing matches. Afterwards the substitutes are turned back into the original substrings. The
 * result is stored in _returnValue, and any exception goes to ErrorReporter with the previous
 * result kept.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SpintaxFunctions
{
    internal partial class SpintaxFunction : global::UBotPlugin.IUBotFunction
    {
        private object _returnValue;
        /// <summary>
        /// A single Random is created per instance, so repeated Execute calls draw from one
        /// sequence instead of creating a new generator on each call.
        /// </summary>
        private readonly Random _random;
        private readonly List<global::UBotPlugin.UBotParameterDefinition> _parameters;

        static SpintaxFunction()
        {
            RunModuleInit();
        }

        public SpintaxFunction()
        {
            InvokeStartup();
            _returnValue = "";
            _random = new Random();
            _parameters = new List<global::UBotPlugin.UBotParameterDefinition>();
            global::Startup.Bootstrapper.InitializeInstance(this);
            _returnValue = "";

            global::UBotPlugin.UBotParameterDefinition inputParameter = new global::UBotPlugin.UBotParameterDefinition(GetString(13998), global::UBotPlugin.UBotType.String);
            inputParameter.DefaultValue = "";
            _parameters.Add(inputParameter);

            global::UBotPlugin.UBotParameterDefinition patternParameter = new global::UBotPlugin.UBotParameterDefinition(GetString(16280), global::UBotPlugin.UBotType.String);
            // The only offered option equals the default, so the pattern a user can pick is that
            // single value.
            patternParameter.Options = new string[] { GetString(16298) };
            patternParameter.DefaultValue = GetString(16298);
            _parameters.Add(patternParameter);
        }

        public void Execute(global::UBotPlugin.IUBotStudio uBotStudio, Dictionary<string, string> parameters)
        {
            if (global::Guards.UpdateManager.WarnIfNotActivated()) return;
            try
            {
                string input = parameters[global::StringResources.StringTable.Get(13998)];
                string randomType = parameters[global::StringResources.StringTable.Get(16280)];

                MatchCollection matches = null;

                Regex regex = new Regex(global::StringResources.StringTable.Get(16326));
                matches = regex.Matches(input);

                if (matches.Count > 0)
                {
                    for (int h = 0; h < matches.Count; h++)
                    {
                        string currentvalue = matches[h].Value;
                        // The three replacements run in this fixed order on each match, and the
                        // reverse replacements after Spin undo them pair by pair.
                        string escaped = currentvalue.Replace(global::StringResources.StringTable.Get(16434), global::StringResources.StringTable.Get(16440));
                        escaped = escaped.Replace(global::StringResources.StringTable.Get(16462), global::StringResources.StringTable.Get(16468));
                        escaped = escaped.Replace(global::StringResources.StringTable.Get(16492), global::StringResources.StringTable.Get(16498));

                        // string.Replace changes every occurrence of the matched text in the whole
                        // input, not only the occurrence at this match's position, so a repeated
                        // match is escaped on its first pass.
                        input = input.Replace(currentvalue, escaped);
                    }

                    // Spin sees the text with the substitutes still in place, so within matched
                    // regions it works on the substitutes rather than on the original three
                    // substrings.
                    input = Spin(_random, randomType, input);

                    // will be replaced back after the Random commands were processed
                    input = input.Replace(global::StringResources.StringTable.Get(16440), global::StringResources.StringTable.Get(16434));
                    input = input.Replace(global::StringResources.StringTable.Get(16468), global::StringResources.StringTable.Get(16462));
                    input = input.Replace(global::StringResources.StringTable.Get(16498), global::StringResources.StringTable.Get(16492));
                }

                else
                {
                    // With no matches there is nothing to swap, so the input is expanded directly
                    // and no reverse replacement is needed.
                    input = Spin(_random, randomType, input);
                }

                _returnValue = input;
            }
            catch (Exception ex)
            {
                // After a failure _returnValue is not assigned, so ReturnValue still holds the
                // previous result.
                global::ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        /// <summary>
        /// Example: if the pattern matches the 5-character text "(x|y)" at index 3 of "ab (x|y) c",
        /// the choice is "x|y" and the options are ["x","y"]. random.Next(2) returns 0 or 1, which
        /// gives "ab x c" or "ab y c". The loop searches the whole string again after each
        /// substitution, so text produced by a substitution can be matched again.
        /// </summary>
        private static string Spin(Random random, string randomType, string input)
        {
            Match match = Regex.Match(input, randomType);
            while (match.Success)
            {
                // A match must be at least 2 characters long: with length 1 or 0, the length
                // argument is negative and Substring throws, which Execute catches and reports.
                string choice = input.Substring(match.Index + 1, match.Length - 2);

                // A choice without '|' gives a single option, so the inner text replaces the match
                // with only its first and last characters removed.
                string[] randomOptions = choice.Split(new char[] { '|' });

                // random.Next(n) returns a value from 0 to n-1, so each option, including an empty
                // one from "||", is equally likely.
                input = string.Concat(input.Substring(0, match.Index), randomOptions[random.Next(randomOptions.Length)], input.Substring(match.Index + match.Length));

                match = Regex.Match(input, randomType);
            }

            return input;
        }

        public string Category
        {
            get
            {
                // The suffix depends on whether GetInterface finds an interface with that name on
                // this type at run time.
                return GetString(16522) + (GetType().GetInterface(GetString(7318)) == null ? GetString(7372) : GetString(7348));
            }
        }

        public string CommandName
        {
            get
            {
                return GetString(16550);
            }
        }

        public string FunctionName
        {
            get
            {
                return GetString(16572);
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
                // The check tests the runtime type name by substring, table before list, and
                // returns String when neither matches.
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
