/*
 * Shows or hides the host application's main window on the taskbar, based on one choice parameter.
 * The constructor registers that parameter with two options and the first as its default. Execute
 * applies the activation and process-name checks, then parses the chosen value with bool.Parse
 * into a field. It then queues ApplyTaskbarVisibility on the UI dispatcher, which reads the field
 * and sets ShowInTaskbar to its inverse. Exceptions raised before queuing go to ErrorReporter. The
 * remaining members report the command's names, category and return type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using UBotPlugin;

namespace WindowTaskbarCommands
{
    internal partial class TaskbarVisibilityCommand : IUBotCommand
    {
        private object returnValue;
        /// <summary>
        /// ApplyTaskbarVisibility reads this field when the queued callback runs, not when Execute
        /// queues it.
        /// </summary>
        private bool hideFromTaskbar;
        private readonly List<UBotParameterDefinition> parameters;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TaskbarVisibilityCommand()
        {
            TaskbarVisibilityCommand.Initialize();
            this.returnValue = "";
            this.parameters = new List<UBotParameterDefinition>();
            global::Startup.Bootstrapper.InitializeInstance(this);
            // String 8232 is both the parameter's name and the key Execute reads from the
            // parameter dictionary, so the two must stay identical.
            UBotParameterDefinition uBotParameterDefinition = new UBotParameterDefinition((string)TaskbarVisibilityCommand.LookupString(8232), UBotType.String);
            // The host offers these two values as the parameter's choices, and Execute passes the
            // chosen one to bool.Parse.
            uBotParameterDefinition.Options = new string[]
            {
                (string)TaskbarVisibilityCommand.LookupString(7086),
                (string)TaskbarVisibilityCommand.LookupString(7098)
            };
            // The default is the first option, 7086.
            TaskbarVisibilityCommand.SetDefaultValue(uBotParameterDefinition, TaskbarVisibilityCommand.LookupString(7086));
            this.parameters.Add(uBotParameterDefinition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(IUBotStudio program, Dictionary<string, string> parameters)
        {
            if (Guards.UpdateManager.WarnIfNotActivated())
            {
                return;
            }
            try
            {
                // On a match the command returns before reading the parameter, so the field is
                // left unchanged.
                if (StringResources.StringTable.Get(7228) == Process.GetCurrentProcess().ProcessName.ToLower())
                {
                    return;
                }
                // Surrounding whitespace is trimmed, and bool.Parse accepts "true" or "false" in
                // any letter case. Any other value throws FormatException and an absent key throws
                // KeyNotFoundException; both are reported below and nothing is queued.
                this.hideFromTaskbar = bool.Parse(parameters[StringResources.StringTable.Get(8232)].Trim());
                // Setting ShowInTaskbar on a window is allowed only on its UI thread, so the
                // change goes through the dispatcher instead of running here.
                Application.Current.Dispatcher.BeginInvoke(new Action(this.ApplyTaskbarVisibility), new object[0]);
            }
            catch (Exception ex)
            {
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        public string Category
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This uses the same rule as the other commands: 7254 plus 7372 without the
                // interface named by 7318, or plus 7348 with it.
                return (string)TaskbarVisibilityCommand.ConcatStrings(TaskbarVisibilityCommand.LookupString(7254), TaskbarVisibilityCommand.TypeEquals(TaskbarVisibilityCommand.GetObjectType(this).GetInterface((string)TaskbarVisibilityCommand.LookupString(7318)), null) ? TaskbarVisibilityCommand.LookupString(7372) : TaskbarVisibilityCommand.LookupString(7348));
            }
        }

        public string CommandName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)TaskbarVisibilityCommand.LookupString(8244);
            }
        }

        public string FunctionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)TaskbarVisibilityCommand.LookupString(8282);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetValue()
        {
            return this.returnValue;
        }

        public bool IsContainer
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
        }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.parameters;
            }
        }

        public UBotVersion UBotVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // This command needs the Standard edition, unlike the collapse-border command,
                // which reports Developer.
                return UBotVersion.Standard;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UBotType GetValueType()
        {
            string text = (string)TaskbarVisibilityCommand.GetMemberName(this.returnValue.GetType());
            // The checks run in order, list test first and then variable test, and anything else
            // counts as String.
            if (TaskbarVisibilityCommand.StringContains(text, TaskbarVisibilityCommand.LookupString(7500)))
            {
                return UBotType.UBotList;
            }
            if (TaskbarVisibilityCommand.StringContains(text, TaskbarVisibilityCommand.LookupString(7522)))
            {
                return UBotType.UBotVariable;
            }
            return UBotType.String;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyTaskbarVisibility()
        {
            // The flag is inverted: a parameter of "True" sets hideFromTaskbar to true, so
            // ShowInTaskbar becomes false and the window leaves the taskbar.
            TaskbarVisibilityCommand.SetShowInTaskbar(TaskbarVisibilityCommand.GetMainWindow(TaskbarVisibilityCommand.GetCurrentApplication()), !this.hideFromTaskbar);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static TaskbarVisibilityCommand()
        {
            TaskbarVisibilityCommand.InitializeStatics();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
            Startup.Bootstrapper.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(int id)
        {
            return StringResources.StringTable.Get(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDefaultValue(object definition, object value)
        {
            ((UBotParameterDefinition)definition).DefaultValue = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetObjectType(object value)
        {
            return value.GetType();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TypeEquals(Type left, Type right)
        {
            return left == right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return (string)first + (string)second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object member)
        {
            return ((MemberInfo)member).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringContains(object text, object value)
        {
            return ((string)text).Contains((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentApplication()
        {
            // Application.Current is null when no WPF Application exists in the AppDomain.
            return Application.Current;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMainWindow(object application)
        {
            // MainWindow is null when the application has no main window set.
            return ((Application)application).MainWindow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShowInTaskbar(object window, bool show)
        {
            ((Window)window).ShowInTaskbar = show;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeStatics()
        {
            Bootstrap.ModuleInitializer.Initialize();
        }
    }
}
