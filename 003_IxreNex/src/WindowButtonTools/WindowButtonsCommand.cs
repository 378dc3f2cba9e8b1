/*
 * Shows or greys out the minimize, maximize and close buttons of the current process's main
 * window, as a UBot command with three string parameters. The constructor builds one parameter
 * definition per button, each with the same two options and the first option as its default.
 * Execute later reads those same three keys from the host's dictionary, parses each with
 * bool.Parse and calls the matching enable or disable helper. Minimize and maximize are switched
 * by changing window style bits through GetWindowLong and SetWindowLong. Close is switched through
 * the system menu with EnableMenuItem.
 */
namespace WindowButtonTools
{
    internal partial class WindowButtonsCommand : UBotPlugin.IUBotCommand
    {
        /// <summary>
        /// The constructor sets this to an empty string, so GetReturnValueType always has an object
        /// to call GetType on.
        /// </summary>
        private object resultValue;
        /// <summary>
        /// Static, so it holds the studio from the most recent Execute on any instance of this
        /// command.
        /// </summary>
        public static object studio;
        /// <summary>
        /// The raw argument dictionary from the most recent Execute call, kept after that call
        /// returns.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> parameters;
        /// <summary>
        /// Filled once in the constructor in the order minimize, maximize, close, and handed out as
        /// is by ParameterDefinitions.
        /// </summary>
        private readonly System.Collections.Generic.List<UBotPlugin.UBotParameterDefinition> parameterDefinitions;
        /// <summary>
        /// Returns a handle to the window's system menu. Passing false asks for the existing menu
        /// rather than resetting it to the default.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetSystemMenu")]
        private static extern nint GetSystemMenu(nint p0, bool p1);
        /// <summary>
        /// Changes the enabled state of one menu item: the second argument picks the item and the
        /// third holds the state flags.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "EnableMenuItem", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern bool EnableMenuItem(nint p0, int p1, int p2);
        /// <summary>
        /// SetWindowLong and GetWindowLong are used as a pair to read, modify and write back one
        /// window value chosen by index.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        internal static extern int SetWindowLong(nint p0, int p1, int p2);
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        internal static extern int GetWindowLong(nint p0, int p1);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public WindowButtonsCommand()
        {
            InitializeHost();
            resultValue = "";
            parameterDefinitions = new System.Collections.Generic.List<UBotPlugin.UBotParameterDefinition>();
            global::Startup.Bootstrapper.InitializeInstance(this);

            // Each definition's name is the same table entry that Execute uses as its dictionary
            // key, so ids 22300, 22342 and 22384 must stay in step between the constructor and
            // Execute.
            UBotPlugin.UBotParameterDefinition a = new UBotPlugin.UBotParameterDefinition((string)LookupString(22300), UBotPlugin.UBotType.String);
            // All three parameters offer the same two options, and SetDefaultValue below makes the
            // first one the default.
            a.Options = new string[] {(string)LookupString(7086), (string)LookupString(7098)};
            SetDefaultValue(a, LookupString(7086));
            parameterDefinitions.Add(a);

            a = new UBotPlugin.UBotParameterDefinition((string)LookupString(22342), UBotPlugin.UBotType.String);
            a.Options = new string[] {(string)LookupString(7086), (string)LookupString(7098)};
            SetDefaultValue(a, LookupString(7086));
            parameterDefinitions.Add(a);

            a = new UBotPlugin.UBotParameterDefinition((string)LookupString(22384), UBotPlugin.UBotType.String);
            a.Options = new string[] {(string)LookupString(7086), (string)LookupString(7098)};
            SetDefaultValue(a, LookupString(7086));
            parameterDefinitions.Add(a);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Execute(UBotPlugin.IUBotStudio a, System.Collections.Generic.Dictionary<string, string> b)
        {
            // When WarnIfNotActivated returns true, Execute returns at once and leaves studio,
            // parameters and the window unchanged.
            if (global::Guards.UpdateManager.WarnIfNotActivated()) { return; }
            studio = a;
            parameters = b;
            try
            {
                // All three values are parsed before any button is touched. bool.Parse accepts
                // only true or false in any letter case, so bad text or a missing key throws into
                // the catch below with the window still unchanged.
                bool minimizeEnabled = bool.Parse(b[global::StringResources.StringTable.Get(22300)]);
                bool maximizeEnabled = bool.Parse(b[global::StringResources.StringTable.Get(22342)]);
                bool closeEnabled = bool.Parse(b[global::StringResources.StringTable.Get(22384)]);
                if (minimizeEnabled)
                {
                    // MainWindowHandle is fetched again for each call, so every helper acts on the
                    // process's current main window.
                    EnableMinimizeButton(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                }
                else
                {
                    DisableMinimizeButton(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                }
                if (maximizeEnabled)
                {
                     EnableMaximizeButton(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                }
                else
                {
                    DisableMaximizeButton(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                }
                if (closeEnabled)
                {
                    EnableCloseButton(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                }
                else
                {
                    DisableCloseButton(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception from the try block is handed to the reporter and not rethrown.
                global::ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DisableCloseButton(nint a)
        {
            // 61536 is the system menu's close command (SC_CLOSE), and flag 3 combines grayed and
            // disabled, which also dims the title bar close button.
            EnableMenuItem(GetSystemMenu(a, false), 61536, 3);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnableCloseButton(nint a)
        {
            // Flag 0 restores the close item to enabled.
            EnableMenuItem(GetSystemMenu(a, false), 61536, 0);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DisableMinimizeButton(nint a)
        {
            // Index -16 selects the window style. -131073 is the complement of 131072, the
            // minimize box bit (0x20000), so the AND clears only that bit; a style of 0x16CF0000
            // becomes 0x16CD0000.
            SetWindowLong(a, -16, GetWindowLong(a, -16) & -131073);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnableMinimizeButton(nint a)
        {
            // ORing in 131072 sets the minimize box bit and changes nothing if it is already set,
            // so calling this twice gives the same style.
            SetWindowLong(a, -16, GetWindowLong(a, -16) | 131072);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DisableMaximizeButton(nint a)
        {
            // -65537 is the complement of 65536, the maximize box bit (0x10000), so this clears
            // just that bit; 0x00CF0000 becomes 0x00CE0000.
            SetWindowLong(a, -16, GetWindowLong(a, -16) & -65537);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnableMaximizeButton(nint a)
        {
            // Sets the maximize box bit and keeps the rest of the style exactly as read.
            SetWindowLong(a, -16, GetWindowLong(a, -16) | 65536);
        }
        public string Category
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The category is a fixed prefix plus one of two suffixes. It uses 7372 when
                // GetInterface finds no interface named by entry 7318 on this type, and 7348
                // otherwise.
                return (string)ConcatStrings(LookupString(9240), AreTypesEqual(GetObjectType(this).GetInterface((string)LookupString(7318)), null) ? LookupString(7372) : LookupString(7348));
            }
        }
        public string CommandName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)LookupString(22420);
            }
        }
        public string FunctionName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)LookupString(22456);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public object GetResultValue()
        {
            return resultValue;
        }
        public bool IsContainer
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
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
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UBotPlugin.UBotType GetReturnValueType()
        {
            // The type is picked from the runtime type name of resultValue. A name containing
            // entry 7500 gives type 3, one containing 7522 gives type 2, and any other name gives
            // String; 7500 is tested first, so it wins if both match.
            string o = (string)GetMemberName(resultValue.GetType());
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
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static WindowButtonsCommand()
        {
            // The static constructor runs once before the first instance is built, so module setup
            // comes before InitializeHost in the instance constructor.
            InitializeCommandStatics();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeHost()
        {
            global::Startup.Bootstrapper.Initialize();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupString(int a)
        {
            // The constructor and properties get their strings from this table by numeric id.
            // Execute calls StringTable.Get directly with the same ids.
            return global::StringResources.StringTable.Get(a);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDefaultValue(object a, object b)
        {
            ((UBotPlugin.UBotParameterDefinition)a).DefaultValue = b;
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
            // string.Concat treats a null argument as empty, so a null suffix yields just the
            // prefix.
            return string.Concat((string)a, (string)b);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object a)
        {
            // Name is the short type name without its namespace, for example String for a string.
            return ((System.Reflection.MemberInfo)a).Name;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringContains(object a, object b)
        {
            // string.Contains with a string argument is an ordinal, case-sensitive match, so the
            // table text must match the type name's letter case.
            return ((string)a).Contains((string)b);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeCommandStatics()
        {
            global::Bootstrap.ModuleInitializer.Initialize();
        }
    }
}
