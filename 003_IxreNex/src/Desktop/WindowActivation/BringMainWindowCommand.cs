/*
 * Brings the host application's main window to the front, as a plugin command that takes no
 * parameters. Execute queues the window work on the WPF dispatcher and returns at once, so the
 * window changes happen later on the UI thread. The return value stays empty text. The category
 * gains a Commands suffix because the class implements IUBotCommand.
 */
using System;
using System.Collections.Generic;
using System.Windows;
namespace Desktop.WindowActivation
{
    class BringMainWindowCommand : UBotPlugin.IUBotCommand
    {
        private readonly List<UBotPlugin.UBotParameterDefinition> _parameterDefinitions;
        private object _returnValue;
        public BringMainWindowCommand()
        {
            _parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();
            _returnValue = "";
        }
        public void Execute(UBotPlugin.IUBotStudio ubotStudio, System.Collections.Generic.Dictionary<string, string> variables)
        {
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;
            try
            {
                // BeginInvoke only queues the action, so an exception thrown inside it is raised
                // on the dispatcher and is not caught by the catch below.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Application.Current.MainWindow.Show();
                    // Turning Topmost on and then off lifts the window above the others without
                    // leaving it pinned on top.
                    Application.Current.MainWindow.Topmost = true;
                    Application.Current.MainWindow.Topmost = false;
                    Application.Current.MainWindow.Activate();
                    Application.Current.MainWindow.ShowActivated = true;
                }));
            }
            catch (Exception e)
            {
                // Only failures that happen while queuing reach this report, such as
                // Application.Current being null.
                ErrorReporter.ErrorReporter.Report(this, e, "", true);
            }
        }
        public string Category
        {
            get { return "Administration" + (GetType().GetInterface("IUBotCommand") != null ? "\\Commands" : ""); }
        }
        public string CommandName => "ShowWindow";
        public string FunctionName => "ShowDaldaZoWindow";
        public object ReturnValue => _returnValue;
        public bool IsContainer => false;
        public System.Collections.Generic.IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions => _parameterDefinitions;
        public UBotPlugin.UBotVersion UBotVersion => UBotPlugin.UBotVersion.Standard;
        public UBotPlugin.UBotType ReturnValueType
        {
            get
            {
                var returnValueTypeName = _returnValue.GetType().Name;
                if (returnValueTypeName.Contains("Bool"))
                {
                    return UBotPlugin.UBotType.UBotTable;
                }
                if (returnValueTypeName.Contains("DateTime"))
                {
                    return UBotPlugin.UBotType.UBotList;
                }
                return UBotPlugin.UBotType.String;
            }
        }
    }
}
