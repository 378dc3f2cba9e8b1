/*
 * Adds a user-defined top-level menu to the host window, where each entry runs a script when
 * clicked. Execute reads a menu title and a block of "header,script" lines, builds one MenuItem
 * per line, and records header→script in the static ScriptsByHeader map. It then queues
 * MenuBuilder.BuildMenu on the UI dispatcher to attach the items. A click looks up the item's
 * header in that shared map and hands the script to ScriptRunner on a new thread, which runs it
 * through the Studio stored by the instance that created the item.
 */
using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using UBotPlugin;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MainMenuPlugin
{
    /// <summary>
    /// Implements the host's command contract; the host reads Category, CommandName, FunctionName
    /// and ParameterDefinitions to present the command and calls Execute with the chosen parameter
    /// values.
    /// </summary>
    class MainMenuCommand : IUBotCommand
    {
        /// <summary>
        /// The constructor sets this to an empty string; Result returns it and ResolveUBotType
        /// inspects its runtime type name.
        /// </summary>
        private object returnValue;
        /// <summary>
        /// Kept as object and cast to IUBotStudio in ScriptRunner.RunScript; each click handler's
        /// owner is the instance that built the item, so that instance's Studio is used.
        /// </summary>
        public object Studio;
        public Dictionary<string, string> Arguments;
        public static List<MenuItem> AllMenuItems;
        /// <summary>
        /// Static and keyed by header text, so it is shared by every menu built in the process; a
        /// repeated header replaces the earlier script, and every item with that header then runs
        /// the later one.
        /// </summary>
        public static Dictionary<string, string> ScriptsByHeader;
        private readonly List<UBotParameterDefinition> parameterDefinitions;
        public MainMenuCommand()
        {
            RunInitializer();
            returnValue = "";
            parameterDefinitions = new List<UBotParameterDefinition>();
            // Execute uses this parameter's name as the key for the menu title.
            UBotParameterDefinition uBotParameterDefinition = new UBotParameterDefinition((string)GetString(24206), (UBotType)0);
            uBotParameterDefinition.Options = new string[6]
            {
                "",
                (string)GetString(24236),
                (string)GetString(24248),
                (string)GetString(24260),
                (string)GetString(24310),
                (string)GetString(24322)
            };
            SetDefaultValue(uBotParameterDefinition, "");
            parameterDefinitions.Add(uBotParameterDefinition);
            // Execute uses this parameter's name as the key for the multi-line item list.
            uBotParameterDefinition = new UBotParameterDefinition((string)GetString(24354), (UBotType)0);
            uBotParameterDefinition.Options = new string[4]
            {
                "",
                "",
                (string)GetString(24382),
                (string)GetString(24488)
            };
            SetDefaultValue(uBotParameterDefinition, "");
            parameterDefinitions.Add(uBotParameterDefinition);
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            // Returns before Studio and Arguments are stored, so nothing is built when the guard
            // reports true.
            if (Guards.UpdateManager.WarnIfNotActivated())
            {
                return;
            }
            Studio = ubotStudio;
            Arguments = parameters;
            try
            {
                MenuBuilder menuBuilder = new MenuBuilder();
                // Only the process name is lowercased, so the table string must already be
                // lowercase to match.
                if (Process.GetCurrentProcess().ProcessName.ToLower() == StringResources.StringTable.Get(7228))
                {
                    return;
                }
                // Replaces every occurrence of one option string with another table string before
                // the title is used for matching or display.
                menuBuilder.addMainMenu = parameters[StringResources.StringTable.Get(24206)].Replace(StringResources.StringTable.Get(24260), StringResources.StringTable.Get(24528));
                // Splitting on both CR and LF with empty entries removed turns "A,x\r\nB,y\r\n"
                // into exactly two lines.
                string[] lines = parameters[StringResources.StringTable.Get(24354)].Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                menuBuilder.menuItemsList = new List<MenuItem>();
                foreach (string line in lines)
                {
                    // Each line must contain a comma, because the second field is read directly.
                    // Empty lines, such as one left by a trailing newline or CRLF line ends, are
                    // dropped by the split above. Fields after the second are ignored.
                    string[] fields = line.Split(',');
                    string header = fields[0];
                    string script = fields[1];
                    // Appends the suffix only when missing, so "x" and "x" plus the suffix both
                    // store the same script value.
                    if (!script.EndsWith(StringResources.StringTable.Get(9226)))
                    {
                        script += StringResources.StringTable.Get(9226);
                    }
                    MenuItem menuItem = new MenuItem();
                    menuItem.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                    menuItem.Header = header;
                    // Removing first guarantees a single subscription; on a new item the removal
                    // does nothing.
                    menuItem.Click -= OnMenuItemClick;
                    menuItem.Click += OnMenuItemClick;
                    menuBuilder.menuItemsList.Add(menuItem);
                    ScriptsByHeader[header] = script;
                }
                // BuildMenu is queued asynchronously, so Execute returns before the menu exists,
                // and exceptions raised inside BuildMenu are not caught by this try block.
                Application.Current.Dispatcher.BeginInvoke(new Action(menuBuilder.BuildMenu));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        /// <summary>
        /// Strips the same two substrings that MatchesMainMenu removes, so the lookup key matches
        /// the header text stored by Execute.
        /// </summary>
        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = e.OriginalSource as MenuItem;
            if (menuItem == null)
            {
                return;
            }
            ScriptRunner scriptRunner = new ScriptRunner();
            scriptRunner.owner = this;
            scriptRunner.header = menuItem.Header.ToString().Replace((string)GetString(2546), "").Replace((string)GetString(24542), "");
            // Dictionary keys are unique, so at most one entry matches; with no match the default
            // pair is used and its Value is null.
            scriptRunner.singleOrDefault = Enumerable.SingleOrDefault(ScriptsByHeader, scriptRunner.MatchesHeader);
            // Each click gets its own thread, so the UI thread is not held while the script runs.
            Thread thread = new Thread(scriptRunner.RunScript);
            thread.Start();
        }

        public string Category
        {
            get
            {
                // Concatenates a fixed prefix with one of two suffixes, chosen by whether this
                // type implements an interface named by a table string.
                return (string)GetString(7254) + (string)(GetType().GetInterface((string)GetString(7318)) == null ? GetString(7372) : GetString(7348));
            }
        }

        public string CommandName
        {
            get
            {
                return (string)GetString(24548);
            }
        }

        public string FunctionName
        {
            get
            {
                return (string)GetString(24578);
            }
        }

        public object Result
        {
            get
            {
                return returnValue;
            }
        }

        public bool IsContainer
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            get
            {
                return parameterDefinitions;
            }
        }

        public UBotVersion UBotVersion
        {
            get
            {
                return (UBotVersion)2;
            }
        }

        /// <summary>
        /// Checks the type name by substring in order, so the first match wins; anything else maps
        /// to type 0.
        /// </summary>
        public UBotType ResolveUBotType()
        {
            string text = returnValue.GetType().Name;
            if (text.Contains((string)GetString(7500)))
            {
                return (UBotType)3;
            }
            if (text.Contains((string)GetString(7522)))
            {
                return (UBotType)2;
            }
            return (UBotType)0;
        }

        /// <summary>
        /// Bootstrap and initializer run before the static collections are created; each instance
        /// constructor also calls RunInitializer again.
        /// </summary>
        static MainMenuCommand()
        {
            RunBootstrap();
            RunInitializer();
            AllMenuItems = new List<MenuItem>();
            ScriptsByHeader = new Dictionary<string, string>();
        }

        internal static void RunInitializer()
        {
            Startup.Bootstrapper.Initialize();
        }

        internal static void RunBootstrap()
        {
            Bootstrap.ModuleInitializer.Initialize();
        }

        /// <summary>
        /// Returns object, so every caller casts the result to string.
        /// </summary>
        internal static object GetString(int id)
        {
            return StringResources.StringTable.Get(id);
        }

        internal static void SetDefaultValue(object definition, object value)
        {
            ((UBotParameterDefinition)definition).DefaultValue = value;
        }

        /// <summary>
        /// Carries the title and items from Execute to BuildMenu, which runs later on the
        /// dispatcher thread.
        /// </summary>
        private sealed class MenuBuilder
        {
            public string addMainMenu;
            public List<MenuItem> menuItemsList;

            public MenuBuilder()
            {
                RunInitializer();
            }

            static MenuBuilder()
            {
                RunBootstrap();
            }

            internal void BuildMenu()
            {
                // Finds a named element in the main window and quits quietly if it is absent or
                // not a Menu.
                Menu menu = Application.Current.MainWindow.FindName((string)GetString(24610)) as Menu;
                if (menu == null)
                {
                    return;
                }
                // Cast requires every top-level entry to be a MenuItem; any other entry makes it
                // throw InvalidCastException.
                int index = menu.Items.Cast<MenuItem>().ToList().FindIndex(MatchesMainMenu);
                if (index != -1)
                {
                    MenuItem existingMenu = menu.Items[index] as MenuItem;
                    if (existingMenu == null)
                    {
                        return;
                    }
                    // A menu whose normalized header equals the title receives the new items, so
                    // running Execute again with the same title extends one menu instead of adding
                    // a second.
                    foreach (MenuItem item in menuItemsList)
                    {
                        existingMenu.Items.Add(item);
                    }
                    return;
                }
                MenuItem mainMenu = new MenuItem();
                mainMenu.Header = addMainMenu;
                mainMenu.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                mainMenu.Padding = new Thickness(0d, 0d, 0d, -1d);
                foreach (MenuItem item in menuItemsList)
                {
                    mainMenu.Items.Add(item);
                }
                // Inserts ahead of the last two top-level entries: with five entries the new menu
                // lands at index 3. With fewer than two entries the index is negative and Insert
                // throws ArgumentOutOfRangeException.
                menu.Items.Insert(menu.Items.Count - 2, mainMenu);
            }

            internal bool MatchesMainMenu(MenuItem item)
            {
                // Only the existing header is normalized; addMainMenu is compared as built in
                // Execute.
                return item.Header.ToString().Replace((string)GetString(2546), "").Replace((string)GetString(24542), "") == addMainMenu;
            }
        }

        /// <summary>
        /// Holds the header and the matched entry so the new thread can run the script without
        /// touching the UI item.
        /// </summary>
        private sealed class ScriptRunner
        {
            public string header;
            public KeyValuePair<string, string> singleOrDefault;
            public MainMenuCommand owner;

            public ScriptRunner()
            {
                RunInitializer();
            }

            static ScriptRunner()
            {
                RunBootstrap();
            }

            internal bool MatchesHeader(KeyValuePair<string, string> entry)
            {
                return entry.Key == header;
            }

            internal void RunScript()
            {
                try
                {
                    ((IUBotStudio)owner.Studio).RunScript(singleOrDefault.Value);
                }
                catch (ThreadAbortException threadAbortException)
                {
                    // In .NET Framework a ThreadAbortException is raised again at the end of this
                    // catch block, so it is reported and then still ends the thread.
                    ErrorReporter.ErrorReporter.Report(owner, threadAbortException, "", true);
                }
                catch (Exception ex)
                {
                    ErrorReporter.ErrorReporter.Report(owner, ex, "", true);
                }
            }
        }
    }
}
