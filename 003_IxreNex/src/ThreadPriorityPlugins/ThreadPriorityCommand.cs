/*
 * Defines a UBot command with one string parameter whose five options each map to a
 * ThreadPriority, and applies the chosen priority to the thread that runs Execute. The constructor
 * initializes the runtime, then builds the parameter definition from StringTable ids. Execute
 * reads the argument back with those same ids, so the two must stay in step. The small static
 * helpers wrap string lookups, reflection and string operations for the other members. The static
 * constructor runs module initialization before any instance is created.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UBotPlugin;

namespace ThreadPriorityPlugins
{
    partial class ThreadPriorityCommand : IUBotCommand
    {

        /// <summary>
        /// Starts as an empty string in the constructor; GetValueKind calls GetType on it, so it
        /// must not be null when that runs.
        /// </summary>
        private object storedValue;
        private object extraValue;
        /// <summary>
        /// Filled once in the constructor and handed out as is by ParameterDefinitions.
        /// </summary>
        private readonly List<UBotParameterDefinition> parameters;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ThreadPriorityCommand()
        {
            // Must run before the lookups below, since every parameter name and option comes from
            // StringTable.
            InitializeRuntime();
            storedValue = "";
            parameters = new List<UBotPlugin.UBotParameterDefinition>();
            global::Startup.Bootstrapper.InitializeInstance(this);
            // The parameter name uses id 8498, the same key Execute reads from Arguments; changing
            // one without the other makes that lookup throw.
            UBotParameterDefinition uBotParameterDefinition = new UBotParameterDefinition((string)LookupString(8498), UBotPlugin.UBotType.String);
            // Each option id here matches one branch in Execute, so adding or removing an option
            // needs a matching branch there.
            uBotParameterDefinition.Options = new string[]
            {
                (string)LookupString(10510),
                (string)LookupString(19718),
                (string)LookupString(19734),
                (string)LookupString(19752),
                (string)LookupString(19780)
            };
            // The default is option 10510, which Execute maps to Normal, so leaving the parameter
            // untouched keeps the thread at Normal.
            SetDefaultValue(uBotParameterDefinition, LookupString(10510));
            parameters.Add(uBotParameterDefinition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Execute(IUBotStudio Studio, Dictionary<string, string> Arguments)
        {
            // When this reports true, Execute returns before reading any argument or changing the
            // thread.
            if (Guards.UpdateManager.WarnIfNotActivated())
            {
                return;
            }
            try
            {
                // A missing key throws KeyNotFoundException, which the catch below passes to
                // ErrorReporter instead of letting it escape.
                string text = Arguments[StringResources.StringTable.Get(8498)];
                ThreadPriority priority;
                if (text == StringResources.StringTable.Get(10510))
                {
                    priority = ThreadPriority.Normal;
                }
                else if (text == StringResources.StringTable.Get(19718))
                {
                    priority = ThreadPriority.Lowest;
                }
                else if (text == StringResources.StringTable.Get(19734))
                {
                    priority = ThreadPriority.Highest;
                }
                else if (text == StringResources.StringTable.Get(19752))
                {
                    priority = ThreadPriority.BelowNormal;
                }
                else if (text == StringResources.StringTable.Get(19780))
                {
                    priority = ThreadPriority.AboveNormal;
                }
                else
                {
                    // Text that matches no option also falls back to Normal, the same result as
                    // the default.
                    priority = ThreadPriority.Normal;
                }
                // This changes only the thread that runs Execute, and the priority stays on that
                // thread after the command returns.
                Thread.CurrentThread.Priority = priority;
            }
            catch (Exception e)
            {
                ErrorReporter.ErrorReporter.Report(this, e, "", true);
            }
        }

        public string Category
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // GetInterface returns null when the type lacks the interface named by id 7318,
                // which picks suffix 7372; otherwise it picks 7348. Prefix 18754 is added in both
                // cases.
                return (string)ConcatStrings(LookupString(18754), TypesEqual(GetObjectType(this).GetInterface((string)LookupString(7318)), null) ? LookupString(7372) : LookupString(7348));
            }
        }

        public string CommandName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)LookupString(19808);
            }
        }

        public string FunctionName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)LookupString(19852);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public object GetStoredValue()
        {
            return this.storedValue;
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
                return parameters;
            }
        }

        public UBotVersion UBotVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return UBotPlugin.UBotVersion.Standard;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public UBotPlugin.UBotType GetValueKind()
        {
            // For the initial empty string the name is "String". The table check runs before the
            // list check, so a name containing both substrings yields UBotTable.
            string text = (string)GetTypeName(this.storedValue.GetType());
            if (ContainsText(text, LookupString(7500)))
            {
                return UBotPlugin.UBotType.UBotTable;
            }
            if (ContainsText(text, LookupString(7522)))
            {
                return UBotPlugin.UBotType.UBotList;
            }
            return UBotPlugin.UBotType.String;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ThreadPriorityCommand()
        {
            // Runs once, before the first instance is created or any static member is used.
            InitializeStatics();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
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
        internal static bool TypesEqual(Type left, Type right)
        {
            return left == right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTypeName(object member)
        {
            return ((MemberInfo)member).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ContainsText(object text, object value)
        {
            return ((string)text).Contains((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeStatics()
        {
            Bootstrap.ModuleInitializer.Initialize();
        }
    }
}
