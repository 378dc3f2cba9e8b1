/*
 * Runs a plugin command that tears down the tray icons held by TrayController and
 * BalloonTipCommand, unless UpdateManager.WarnIfNotActivated returns true, in which case it does
 * nothing. The teardown runs on the WPF application dispatcher, and any exception raised there is
 * passed to ErrorReporter. The other members only supply the command's metadata. GetTarget and
 * GetTargetType work from latestReturnValue, which this class never changes from its initial empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using App.TrayMinimizer;
using TrayNotifications;
using Guards;
using StringResources;

namespace PluginCommands
{
	class TrayIconCommand : UBotPlugin.IUBotCommand
    {
        private readonly List<UBotPlugin.UBotParameterDefinition> _parameterDefinitions =
           new List<UBotPlugin.UBotParameterDefinition>();
        
		public void Execute(UBotPlugin.IUBotStudio uBotStudio, Dictionary<string, string> parameters)
        {
        	
        	if (UpdateManager.WarnIfNotActivated()) return;
            try
            {
                // Invoke waits until the delegate has run on the UI thread, at ContextIdle
                // priority, so Execute returns only after both icons are handled.
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    if (TrayController.TrayIcon != null)
                    {
                        // ShowInTray is cleared before the interaction handler is called with a
                        // null sender. The icon is then hidden, disposed and set to null, so a
                        // second Execute skips this block.
                        TrayController.ShowInTray = false;
                        TrayController.OnTrayInteraction(null, EventArgs.Empty);
                        TrayController.TrayIcon.Visible = false;
                        TrayController.TrayIcon.Dispose();
                        TrayController.TrayIcon = null;
                    }
                    if (BalloonTipCommand.ActiveTrayIcon != null)
                    {
                        // The balloon icon follows the same steps: handler, hide, dispose, then
                        // null, so its null check guards later runs.
                        BalloonTipCommand.DisposeTrayIcon(null, EventArgs.Empty);
                        BalloonTipCommand.ActiveTrayIcon.Visible = false;
                        BalloonTipCommand.ActiveTrayIcon.Dispose();
                        BalloonTipCommand.ActiveTrayIcon = null;
                    }
                }), DispatcherPriority.ContextIdle);
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }
        public string Category
        {
            get
            {
                // The suffix depends on whether this runtime type implements the interface named
                // by table entry 7318.
                return StringTable.Get(9240) + (this.GetType().GetInterface(StringTable.Get(7318)) != null ? StringTable.Get(7348) : StringTable.Get(7372));
            }
        }
        
        public string CommandName
        {
            get
            {
                return StringTable.Get(9720);
            }
        }
        
        public string FunctionName
        {
            get
            {
                return StringTable.Get(9770);
            }
        }
        
        private object latestReturnValue = "";
        
        public object GetTarget()
        {
            return this.latestReturnValue;
        }
        
        public bool IsContainer
        {
            get
            {
                return false;
            }
        }
        
        public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions
        {
            get
            {
                return this._parameterDefinitions;
            }
        }
        
        public UBotPlugin.UBotVersion UBotVersion
        {
            get
            {
                return UBotPlugin.UBotVersion.Standard;
            }
        }
        
        public UBotPlugin.UBotType GetTargetType()
        {
            // The checks use a substring of the runtime type name. A table match wins over a list
            // match, and any other type maps to String.
            var typeName = this.latestReturnValue.GetType().Name;
            if (typeName.Contains(StringTable.Get(7500)))
                return UBotPlugin.UBotType.UBotTable;
            if (typeName.Contains(StringTable.Get(7522)))
                return UBotPlugin.UBotType.UBotList;
            return UBotPlugin.UBotType.String;
        }
    }
}
