/*
 * Reports the main window's state to a UBot script as a string. Execute hands ReadWindowState to
 * the WPF dispatcher and waits for it. ReadWindowState fetches the application's main window and
 * stores in returnValue either the name of its WindowState or, when the window is hidden, a fixed
 * string from the table. The host then reads that value through ReturnValue, and ReturnValueType
 * derives a UBot type from its runtime type name. The function takes no parameters, since the
 * constructor leaves the definition list empty.
 */
namespace WindowStateTools
{
    internal partial class WindowStateFunction : UBotPlugin.IUBotFunction
    {
        /// <summary>
        /// Starts as an empty string and is replaced on each successful ReadWindowState. A run that
        /// throws leaves the previous value in place.
        /// </summary>
        private object returnValue;
        /// <summary>
        /// Static, so it keeps the studio from the most recent Execute on any instance.
        /// </summary>
        public static object studio;
        public System.Collections.Generic.Dictionary<string, string> parameters;
        /// <summary>
        /// Stays empty, so this function asks the host for no arguments.
        /// </summary>
        private readonly System.Collections.Generic.List<UBotPlugin.UBotParameterDefinition> parameterDefinitions;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Execute(UBotPlugin.IUBotStudio a, System.Collections.Generic.Dictionary<string, string> b)
        {
            // Returns before the dispatcher call when WarnIfNotActivated returns true, so
            // ReturnValue keeps its earlier value.
            if (global::Guards.UpdateManager.WarnIfNotActivated()) { return; }
            studio = a;
            parameters = b;
            try
            {
                // Invoke runs ReadWindowState on the UI thread and waits for it, so the getter sees
                // the current state right after Execute returns.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(ReadWindowState), new object[]{});
            }
            catch (System.Exception ex)
            {
                // Invoke passes an exception thrown inside ReadWindowState on to this catch.
                global::ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }
        public string Category
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The prefix is 9240. The suffix is 7372 when this type has no interface named by
                // entry 7318, and 7348 otherwise.
                return (string)ConcatStrings(LookupString(9240), AreTypesEqual(GetObjectType(this).GetInterface((string)LookupString(7318)), null) ? LookupString(7372) : LookupString(7348));
            }
        }
        public string CommandName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)LookupString(22234);
            }
        }
        public string FunctionName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)LookupString(22266);
            }
        }
        public object ReturnValue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return returnValue;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsHidden()
        {
            return false;
        }
        public System.Collections.Generic.IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return parameterDefinitions;
            }
        }
        public UBotPlugin.UBotVersion UBotVersion
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (UBotPlugin.UBotVersion)2;
            }
        }
        public UBotPlugin.UBotType ReturnValueType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Every assignment to returnValue in this file stores a string, so the name
                // checked here is String. WindowState is converted with ToString before it is
                // stored.
                string o = (string)GetMemberName(returnValue.GetType());
                if (StringContains(o, LookupString(7500)))
                {
                    return (UBotPlugin.UBotType)3;
                }
                if (StringContains(o, LookupString(7522)))
                {
                    return (UBotPlugin.UBotType)2;
                }
                return UBotPlugin.UBotType.String;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public WindowStateFunction()
        {
            InitializeHost();
            // Set before any read so that ReturnValueType has an object to inspect even before the
            // first Execute.
            returnValue = "";
            parameterDefinitions = new System.Collections.Generic.List<UBotPlugin.UBotParameterDefinition>();
            global::Startup.Bootstrapper.InitializeInstance(this);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadWindowState()
        {
            // MainWindow is null when the application has no main window. GetVisibility then
            // throws, and Dispatcher.Invoke carries that exception back to Execute's catch.
            System.Windows.Window a = (System.Windows.Window)GetMainWindow(GetCurrentApplication());
            // Only Hidden is tested, so a Visible or Collapsed window still reports its
            // WindowState; a collapsed, minimized window yields Minimized.
            if (GetVisibility(a) != System.Windows.Visibility.Hidden)
            {
                // ToString gives the enum member name, so the result is Normal, Minimized or
                // Maximized.
                returnValue = GetWindowState(a).ToString();
            }
            else
            {
                // A hidden window gets the fixed text from entry 8232 instead of a state name.
                returnValue = LookupString(8232);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static WindowStateFunction()
        {
            // Runs once before the first instance is built, so module setup comes before
            // InitializeHost in the instance constructor.
            InitializeStatics();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupString(int a)
        {
            return global::StringResources.StringTable.Get(a);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Type GetObjectType(object a)
        {
            return a.GetType();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AreTypesEqual(System.Type a, System.Type b)
        {
            return a == b;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object a, object b)
        {
            return string.Concat((string)a, (string)b);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object a)
        {
            // Name is the short type name without its namespace, so a string value gives String.
            return ((System.Reflection.MemberInfo)a).Name;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringContains(object a, object b)
        {
            // Ordinal, case-sensitive match, so the table text must match the type name's letter
            // case.
            return ((string)a).Contains((string)b);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeHost()
        {
            global::Startup.Bootstrapper.Initialize();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentApplication()
        {
            // Application.Current is null when no WPF application exists. In that case Execute
            // already fails on Current.Dispatcher before this runs.
            return System.Windows.Application.Current;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMainWindow(object a)
        {
            return ((System.Windows.Application)a).MainWindow;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Windows.Visibility GetVisibility(object a)
        {
            return ((System.Windows.UIElement)a).Visibility;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Windows.WindowState GetWindowState(object a)
        {
            return ((System.Windows.Window)a).WindowState;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeStatics()
        {
            global::Bootstrap.ModuleInitializer.Initialize();
        }
    }
}
