/*
 * Implements a plugin command that puts a starting string into a chosen variable and then attaches
 * click handlers to up to four named buttons in the main window. Each handler writes its own
 * string-table entry into that same variable, so the variable holds whatever the last clicked
 * button wrote. Execute must run before any click, because the handlers read the studio and
 * argument map that Execute saves in fields.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;
using System.Windows;
using System.Windows.Controls;

namespace UBotDialogCommands
{
    internal class ButtonChoiceCommand : IUBotCommand
    {
        /// <summary>
        /// Starts as an empty string; Execute and the click handlers leave it unchanged, so
        /// GetCurrentValue returns that default.
        /// </summary>
        private object value;
        public object Studio;
        public Dictionary<string, string> arguments;
        private readonly List<UBotParameterDefinition> parameters;

        public ButtonChoiceCommand()
        {
            value = "";
            parameters = new List<UBotParameterDefinition>();
            parameters.Add(new UBotParameterDefinition("Variable", UBotType.UBotVariable));
        }

        public string Category
        {
            get
            {
                // The category is one string-table entry plus one of two suffixes, picked by
                // whether this type implements the interface named by entry 7318.
                return LookupString(25860) + (GetType().GetInterface(LookupString(7318)) == null ? LookupString(7372) : LookupString(7348));
            }
        }

        public string CommandName { get { return LookupString(25924); } }

        public string FunctionName { get { return LookupString(25978); } }

        public bool IsContainer { get { return false; } }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions { get { return parameters; } }

        public UBotVersion UBotVersion { get { return UBotVersion.Standard; } }

        public object GetCurrentValue()
        {
            return value;
        }

        public UBotType GetValueType()
        {
            string typeName = value.GetType().Name;
            // The checks run in order: a name matching the first entry counts as a table even if
            // it also matches the second, and anything else counts as a string.
            if (typeName.Contains(LookupString(7500)))
                return UBotType.UBotTable;
            if (typeName.Contains(LookupString(7522)))
                return UBotType.UBotList;
            return UBotType.String;
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> commandArguments)
        {
            // When the check returns true, the command stops before the variable is touched.
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;
            try
            {
                Studio = ubotStudio;
                arguments = commandArguments;

                // The variable gets the same value the first button writes, so it is defined
                // before any click.
                ubotStudio.SetVariable(commandArguments["Variable"], LookupString(9366));

                // BeginInvoke queues HandleWindow on the UI dispatcher because WPF controls may
                // only be used from their owning thread; Execute returns without waiting.
                Application.Current.Dispatcher.BeginInvoke(new Action(this.HandleWindow));
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        private void HandleWindow()
        {
            var win = Application.Current.MainWindow;
            Button first = win.FindName(LookupString(9464)) as Button;
            // A button that is not found is skipped. Every Execute subscribes again, so repeated
            // runs stack duplicate handlers that write the same value.
            if (first != null) { try { first.Click += FirstButton_Click; } catch { }; }
            Button second = win.FindName(LookupString(9486)) as Button;
            if (second != null) { try { second.Click += SecondButton_Click; } catch { }; }
            Button third = win.FindName(LookupString(9512)) as Button;
            if (third != null) { try { third.Click += ThirdButton_Click; } catch { }; }
            Button fourth = win.FindName(LookupString(9548)) as Button;
            if (fourth != null) { try { fourth.Click += FourthButton_Click; } catch { }; }
        }

        /// <summary>
        /// The handlers cast Studio back to IUBotStudio and use the variable name from the most
        /// recent Execute.
        /// </summary>
        private void FirstButton_Click(object sender, RoutedEventArgs e)
        {
            ((IUBotStudio)Studio).SetVariable(arguments["Variable"], LookupString(9366));
        }

        private void SecondButton_Click(object sender, RoutedEventArgs e)
        {
            ((IUBotStudio)Studio).SetVariable(arguments["Variable"], LookupString(9376));
        }

        private void ThirdButton_Click(object sender, RoutedEventArgs e)
        {
            ((IUBotStudio)Studio).SetVariable(arguments["Variable"], LookupString(9390));
        }

        private void FourthButton_Click(object sender, RoutedEventArgs e)
        {
            ((IUBotStudio)Studio).SetVariable(arguments["Variable"], LookupString(9402));
        }

        internal static string LookupString(int id)
        {
            return StringResources.StringTable.Get(id);
        }
    }
}
