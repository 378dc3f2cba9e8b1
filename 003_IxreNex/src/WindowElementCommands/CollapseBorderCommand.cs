/*
 * Collapses one named Border in the host application's main window when the command runs. Execute
 * returns early if the activation guard reports true or if the lowercased current process name
 * equals a string from the table. Otherwise it queues a UI-thread action that finds the element
 * and collapses it. Errors raised before the action is queued go to ErrorReporter. The other
 * members give the host the command's names, category and return type; the command has no
 * parameters and its return value stays an empty string.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using UBotPlugin;

namespace WindowElementCommands
{
    internal partial class CollapseBorderCommand : IUBotCommand
    {
        /// <summary>
        /// Set once to an empty string in the constructor, so GetValue returns "" and GetValueType
        /// works from the String type.
        /// </summary>
        private object returnValue;

        /// <summary>
        /// Stays empty, so the host sees a command with no parameters.
        /// </summary>
        private readonly List<UBotParameterDefinition> parameters;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CollapseBorderCommand()
        {
            // Static Initialize runs before any field is set, while InitializeInstance receives
            // the instance only after returnValue and parameters exist.
            CollapseBorderCommand.Initialize();
            this.returnValue = "";
            this.parameters = new List<UBotParameterDefinition>();
            global::Startup.Bootstrapper.InitializeInstance(this);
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
                // A match with the table string makes the command a no-op without reporting
                // anything.
                if (StringResources.StringTable.Get(7228) == Process.GetCurrentProcess().ProcessName.ToLower())
                {
                    return;
                }
                // BeginInvoke only queues the lambda and returns at once, so an exception inside
                // the lambda is raised on the dispatcher and this try block does not catch it.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The "as" cast gives null both when no element has that name and when the
                    // element is not a Border, and the check below skips both cases.
                    Border border = Application.Current.MainWindow.FindName((string)CollapseBorderCommand.LookupString(8392)) as Border;
                    if (border != null)
                    {
                        // Collapsed also frees the element's layout space, unlike Hidden.
                        border.Visibility = Visibility.Collapsed;
                    }
                }), new object[0]);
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
                // The result is string 7254 followed by 7372 when GetInterface returns null
                // because the type lacks the interface named by 7318, and by 7348 when the type
                // has it.
                return (string)CollapseBorderCommand.ConcatStrings(CollapseBorderCommand.LookupString(7254), CollapseBorderCommand.TypeEquals(CollapseBorderCommand.GetObjectType(this).GetInterface((string)CollapseBorderCommand.LookupString(7318)), null) ? CollapseBorderCommand.LookupString(7372) : CollapseBorderCommand.LookupString(7348));
            }
        }

        public string CommandName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)CollapseBorderCommand.LookupString(8322);
            }
        }

        public string FunctionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)CollapseBorderCommand.LookupString(8356);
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
                return UBotVersion.Developer;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UBotType GetValueType()
        {
            // Name is the simple type name without namespace, e.g. "String" for the empty-string
            // value.
            string text = (string)CollapseBorderCommand.GetMemberName(this.returnValue.GetType());
            // The tests run in order and the first substring match wins; a name matching neither
            // is reported as String.
            if (CollapseBorderCommand.StringContains(text, CollapseBorderCommand.LookupString(7500)))
            {
                return UBotType.UBotList;
            }
            if (CollapseBorderCommand.StringContains(text, CollapseBorderCommand.LookupString(7522)))
            {
                return UBotType.UBotVariable;
            }
            return UBotType.String;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static CollapseBorderCommand()
        {
            // Runs once, before the first instance is created or any static member is used.
            CollapseBorderCommand.InitializeStatics();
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
            // String concatenation treats a null operand as empty, while a non-string argument
            // makes the cast throw InvalidCastException.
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
            // String.Contains(string) compares ordinally and is case-sensitive.
            return ((string)text).Contains((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeStatics()
        {
            Bootstrap.ModuleInitializer.Initialize();
        }
    }
}
