/*
 * Switches the host application's main WPF window between a borderless style and a single-border
 * style. Execute checks activation and the process name, then parses the chosen option into
 * hideWindowBorder. It then queues ApplyWindowStyle on the UI dispatcher, which reads that field
 * later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using UBotPlugin;

namespace WindowStyleCommands
{
    internal class WindowStyleCommand : IUBotCommand
    {
        private object script = "";

        /// <summary>
        /// Execute writes this field and ApplyWindowStyle reads it on the dispatcher thread, so a
        /// second Execute before the queued call runs changes what that call applies.
        /// </summary>
        private bool hideWindowBorder;

        private readonly List<UBotParameterDefinition> parameters;

        public WindowStyleCommand()
        {
            // Defines one string parameter whose options are two table entries, with the first
            // entry as the default.
            parameters = new List<UBotParameterDefinition>
            {
                {
                    new UBotParameterDefinition(StringResources.StringTable.Get(8232), UBotType.String)
                    {
                        Options = new string[]
                        {
                            StringResources.StringTable.Get(7086),
                            StringResources.StringTable.Get(7098)
                        },
                        DefaultValue = StringResources.StringTable.Get(7086)
                    }
                }
            };
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameterValues)
        {
            if (Guards.UpdateManager.WarnIfNotActivated())
            {
                return;
            }
            try
            {
                if (Process.GetCurrentProcess().ProcessName.ToLower() == StringResources.StringTable.Get(7228))
                {
                    return;
                }
                // The selected value must read as true or false. Anything else throws here and is
                // reported below, leaving the window unchanged.
                hideWindowBorder = bool.Parse(parameterValues[StringResources.StringTable.Get(8232)].Trim());
                // Window properties may only be set on the UI thread, so the change is queued.
                // BeginInvoke returns at once, so the style is applied after Execute finishes.
                Application.Current.Dispatcher.BeginInvoke(new Action(ApplyWindowStyle));
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        /// <summary>
        /// Appends one of two suffixes, depending on whether this type implements the interface
        /// named by the looked-up entry.
        /// </summary>
        public string Category => StringResources.StringTable.Get(7254) + ((GetType().GetInterface(StringResources.StringTable.Get(7318)) == null) ? StringResources.StringTable.Get(7372) : StringResources.StringTable.Get(7348));

        public string CommandName => StringResources.StringTable.Get(8432);

        public string FunctionName => StringResources.StringTable.Get(8464);

        public object GetStoredValue()
        {
            return script;
        }

        public bool IsContainer => false;

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions => parameters;

        public UBotVersion UBotVersion => UBotVersion.Developer;

        public UBotType GetValueType()
        {
            // The stored value starts as an empty string, so this tests the name "String". A name
            // matching neither entry yields UBotType.String.
            string text = script.GetType().Name;
            if (text.Contains(StringResources.StringTable.Get(7500)))
            {
                return UBotType.UBotList;
            }
            if (text.Contains(StringResources.StringTable.Get(7522)))
            {
                return UBotType.UBotVariable;
            }
            return UBotType.String;
        }

        private void ApplyWindowStyle()
        {
            Application.Current.MainWindow.WindowStyle = (hideWindowBorder ? WindowStyle.None : WindowStyle.SingleBorderWindow);
        }
    }
}
