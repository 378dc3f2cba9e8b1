/*
 * Defines a host plugin command that restyles the main window's menu. The constructor registers
 * four string parameters whose names are also the dictionary keys that Execute reads. Execute
 * copies those four values into fields and then queues ApplyStyle on the WPF dispatcher.
 * ApplyStyle finds a named Menu and sets its font, size, foreground, border and background, then
 * does the same for its top-level MenuItems and their direct child MenuItems. Every name, key and
 * option text comes from the shared string table through LookupString.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UBotPlugin;

namespace MenuStyling
{
    /// <summary>Command that applies font and colour settings to the main window's menu.</summary>
    internal partial class MenuStyleCommand : IUBotCommand
    {
        // Value returned by GetTarget.
        object target;

        /// <summary>Font size parameter value.</summary>
        object fontSize;

        /// <summary>Font family parameter value.</summary>
        object fontFamilyName;

        /// <summary>Foreground colour parameter value.</summary>
        object foregroundColor;

        /// <summary>Background colour parameter value.</summary>
        object backgroundColor;

        /// <summary>Returns the name of the function used to invoke this command.</summary>
        public string FunctionName { [MethodImpl(MethodImplOptions.NoInlining)] get { return LookupString(25314) as string; } }

        /// <summary>Returns the name of the command.</summary>
        public string CommandName { [MethodImpl(MethodImplOptions.NoInlining)] get { return LookupString(25270) as string; } }

        /// <summary>Returns the category to which belongs this command.</summary>
        public string Category { [MethodImpl(MethodImplOptions.NoInlining)] get { return LookupString(7254) as string + (GetType().GetInterface(LookupString(7318) as string) == null ? LookupString(7372) : LookupString(7348)); } }

        /// <summary>Returns a value indicating whether this command is a container.</summary>
        public bool IsContainer { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } }

        /// <summary>Returns the stored target value.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object GetTarget() { return target; }

        /// <summary>Returns a value indicating the command return type.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UBotType GetCommandType() { if (target.GetType().Name.Contains(LookupString(7500) as string)) return UBotType.UBotVariable; if (target.GetType().Name.Contains((LookupString(7522) as string))) return UBotType.Boolean; return UBotType.String; }
        /// <summary>
        /// Filled only in the constructor, in insertion order; the ParameterDefinitions property
        /// returns this same list instance.
        /// </summary>
        readonly List<UBotParameterDefinition> parameterDefinitions;
        /// <summary>Returns an IEnumerable with parameters definitions. (Optional)</summary>
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions { [MethodImpl(MethodImplOptions.NoInlining)] get { return parameterDefinitions; } }

        /// <summary>Represents the UBot Version required by the command.</summary>
        public UBotVersion UBotVersion { [MethodImpl(MethodImplOptions.NoInlining)] get { return UBotVersion.Developer; } }
        /// <summary>Initializes a new instance of class.</summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MenuStyleCommand()
        {
            // Host bootstrapping runs before any field is set; the static constructor has already
            // run InitializeDependencies by this point.
            InitializeHost();
            // Starting as an empty string keeps target non-null, so the target.GetType() call in
            // GetCommandType never meets null.
            target = "";
            {
                // The four parameter fields also start as empty strings until Execute overwrites
                // them with the caller's values.
                fontSize = "";
                fontFamilyName = "";	//Initialize this parameter as empty string
                foregroundColor = "";
                backgroundColor = "";
                parameterDefinitions = new List<UBotParameterDefinition>();
                // Receives the instance while parameterDefinitions exists but is still empty; the
                // definitions are added just after this call.
                global::Startup.Bootstrapper.InitializeInstance(this);
                {
                    {
                        // Each of the first three parameters offers a single option, which is also
                        // its default. Its name id is the same id Execute uses to look up the
                        // value.
                        parameterDefinitions.Add(new UBotParameterDefinition(LookupString(25070) as string, UBotType.String)
                        {
                            Options = new string[] { LookupString(25096) as string },
                            DefaultValue = LookupString(25096)
                        });
                        parameterDefinitions.Add(new UBotParameterDefinition(LookupString(25116) as string, UBotType.String)
                        {
                            Options = new string[] { LookupString(25138) as string },
                            DefaultValue = LookupString(25138)
                        });
                        parameterDefinitions.Add(new UBotParameterDefinition(LookupString(25146) as string, UBotType.String)
                        {
                            Options = new string[] { LookupString(25170) as string },
                            DefaultValue = LookupString(25170)
                        });
                        // This parameter's option list begins with an empty-string entry, and its
                        // default is the third entry rather than the first.
                        parameterDefinitions.Add(new UBotParameterDefinition(LookupString(25186) as string, UBotType.String)
                        {
                            Options = new string[] { "", LookupString(25222) as string, LookupString(25238) as string, LookupString(25254) as string },
                            DefaultValue = LookupString(25238)
                        });
                    }
                }
            }
        }

        /// <summary>Executes the command.</summary>
        /// <param name="a">An IUBotStudio instance.</param>
        /// <param name="b">Parameters dictionary.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
#pragma warning disable 1591
        public void Execute(IUBotStudio a, Dictionary<string, string> b)
        {
            // When this returns true the command exits at once, without reading parameters or
            // touching the menu.
            if (Guards.UpdateManager.WarnIfNotActivated())
                return;
            try
            {
                // The dictionary indexer throws KeyNotFoundException if a key is absent. That
                // exception is caught below, so nothing is queued for the dispatcher.
                fontFamilyName = b[LookupString(25070) as string];
                fontSize = b[LookupString(25116) as string];
                foregroundColor = b[LookupString(25146) as string];
                backgroundColor = b[LookupString(25186) as string];
                // Only the four values are read here; the menu is restyled later by ApplyStyle on
                // the dispatcher, so errors raised while styling are caught and reported there.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => { try { ApplyStyle(); } catch (Exception ex) { ErrorReporter.ErrorReporter.Report(this, ex, "", true); } }));
            }
            catch (Exception ex)
            {
                // Only failures that occur while reading values or queueing reach this handler;
                // styling errors surface later inside the dispatcher lambda.
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }
        // Converts a colour string to a frozen Brush.
        [MethodImpl(MethodImplOptions.NoInlining)]
        Brush ToBrush(string color)
        {
            // A table string is prefixed to the colour before conversion, and ConvertFrom throws
            // if the combined text is not a valid brush. Freezing makes the brush read-only, and
            // every call builds a new brush instance.
            BrushConverter converter = new BrushConverter(); Brush brush = (Brush)converter.ConvertFrom((string)LookupString(8950) + color); if (brush != null) brush.Freeze(); return brush;
        }
        #pragma warning restore 1591
        /// <summary>
        /// Must run on the UI thread because it changes WPF elements, which is why Execute reaches
        /// it through Dispatcher.BeginInvoke.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyStyle()
        {
            // The result is null if no element has this name or if the element is not a Menu. In
            // either case the method does nothing.
            Menu menu = System.Windows.Application.Current.MainWindow.FindName(LookupString(24610) as string) as Menu;
            if (menu != null)
            {
                // int.Parse throws on input such as "12.5" or an empty string.
                // System.Drawing.FontFamily throws ArgumentException for a family that is not
                // installed, so a bad font name fails here before any property is set.
                System.Drawing.Font font = new System.Drawing.Font(new System.Drawing.FontFamily((string)fontFamilyName), int.Parse((string)fontSize)); //'Create New Font
                // The WPF font family is built from the resolved System.Drawing font name, not
                // directly from the raw parameter.
                FontFamily fontFamily = new FontFamily(font.Name);
                menu.FontFamily = fontFamily;
                // A value such as "14" becomes a WPF FontSize of 14 device-independent units. The
                // same parse is repeated for each item below.
                menu.FontSize = int.Parse((string)fontSize);
                menu.Foreground = ToBrush((string)foregroundColor);
                menu.BorderBrush = ToBrush((string)backgroundColor);
                menu.Background = ToBrush((string)backgroundColor);
                // Only two levels are styled: the top-level items and their direct children.
                // Deeper items, and entries that are not MenuItem objects, keep their existing
                // look.
                foreach (object entry in menu.Items)
                {
                    MenuItem item = entry as MenuItem;
                    if (item != null)
                    {
                        item.FontFamily = fontFamily;
                        item.FontSize = int.Parse((string)fontSize);
                        item.Foreground = ToBrush((string)foregroundColor);
                        item.BorderBrush = ToBrush((string)backgroundColor);
                        item.Background = ToBrush((string)backgroundColor);
                        // Child entries are cast the same way, so objects that are not MenuItem
                        // instances are skipped here too.
                        foreach (object child in item.Items)
                        {
                            MenuItem subItem = child as MenuItem;
                            if (subItem != null)
                            {
                                subItem.FontFamily = fontFamily;
                                subItem.FontSize = int.Parse((string)fontSize);
                                subItem.Foreground = ToBrush((string)foregroundColor);
                                subItem.BorderBrush = ToBrush((string)backgroundColor);
                                subItem.Background = ToBrush((string)backgroundColor);
                            }
                        }
                    }
                }
            }
        }		//Method for Main Thread!
        /// <summary>
        /// The runtime runs this once, before the first instance is created or any static member is
        /// used. Dependency setup therefore precedes every constructor call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static MenuStyleCommand() { InitializeDependencies(); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeHost()
        {
            Startup.Bootstrapper.Initialize();
        }

        /// <summary>
        /// Returns an object. Callers cast it with "as string", which yields null if the table
        /// entry is not a string. The same id used here and in Execute makes parameter names match
        /// dictionary keys.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(int a)
        {
            return StringResources.StringTable.Get(a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeDependencies()
        {
            Bootstrap.ModuleInitializer.Initialize();
        }
    }
}
