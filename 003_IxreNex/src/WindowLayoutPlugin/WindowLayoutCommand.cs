/*
 * Sets the layout of secondary WPF windows whose titles are listed in a command argument: taskbar
 * visibility, window style, resize mode, size limits, and the width and height of a named grid's
 * parent and of a canvas inside it. Execute keeps the studio and arguments in public fields and
 * then runs ApplyWindowLayout on the UI thread, which reads those fields, so they must be set
 * before that call. The constructor declares the parameters under the same string ids that
 * ApplyWindowLayout uses as argument keys. All text comes from a string table looked up by integer
 * id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using UBotPlugin;
using ZipTextUtilities;

namespace WindowLayoutPlugin {
    class WindowLayoutCommand : IUBotCommand {
        #region Interface Defaults
        private Object sourceValue;
        /// <summary>
        /// Set by Execute just before the dispatcher call; ApplyWindowLayout reads Arguments, and a
        /// key missing from it throws KeyNotFoundException inside that call.
        /// </summary>
        public Object Studio;
        public Dictionary<string, string> Arguments;
        private string extraHeightOption;
        /// <summary>
        /// The suffix is one of two resolved strings, chosen by whether this type implements the
        /// interface named by a resolved id.
        /// </summary>
        public string Category { get { return ResolveString(24028) + ((this.GetType().GetInterface(ResolveString(7318)) == null) ? ResolveString(7372) : ResolveString(7348)); } }
        public string CommandName { get { return ResolveString(24096); } }
        public string FunctionName { get { return ResolveString(24144); } }
        public bool IsContainer { get { return false; } }
        private readonly List<UBotParameterDefinition> parameterDefinitions;
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions { get { return parameterDefinitions; } }
        public UBotVersion UBotVersion { get { return UBotVersion.Developer; } }

        /// <summary>
        /// The result comes from a substring match on the runtime type name of sourceValue, falling
        /// back to String when neither substring matches; sourceValue is only assigned in the
        /// constructor here.
        /// </summary>
        public UBotType GetValueType() {
            string typeName = sourceValue.GetType().Name;

            if (typeName.Contains(ResolveString(7500))) { return UBotType.UBotList; }
            if (typeName.Contains(ResolveString(7522))) { return UBotType.UBotVariable; }

            return UBotType.String;
        }
        #endregion

        #region Interface Methods
        /// <summary>
        /// Keep these parameter ids in step with the keys read in ApplyWindowLayout.
        /// </summary>
        public WindowLayoutCommand() {
            sourceValue = "";
            extraHeightOption = ResolveString(22660);
            parameterDefinitions = new List<UBotParameterDefinition>();
            parameterDefinitions.Add(new UBotParameterDefinition(ResolveString(23692), UBotType.String));
            parameterDefinitions.Add(new UBotParameterDefinition(ResolveString(23770), UBotType.String) {  Options = new[] { ResolveString(7086), ResolveString(7098) }, DefaultValue = ResolveString(7086) });
            parameterDefinitions.Add(new UBotParameterDefinition(ResolveString(12546), UBotType.String) {  Options = UtilityHelpers.GetEnumNames<WindowStyle>(), DefaultValue = ResolveString(7934) });
            parameterDefinitions.Add(new UBotParameterDefinition(ResolveString(23804), UBotType.String) {  Options = UtilityHelpers.GetEnumNames<ResizeMode>(), DefaultValue = ResolveString(23830) });
            parameterDefinitions.Add(new UBotParameterDefinition(ResolveString(23854), UBotType.String) {  Options = new[] { "", ResolveString(8088) }, DefaultValue = ResolveString(8088) });
            parameterDefinitions.Add(new UBotParameterDefinition(ResolveString(23890), UBotType.String) {  Options = new[] { "", ResolveString(8098) }, DefaultValue = ResolveString(8098) });
            parameterDefinitions.Add(new UBotParameterDefinition(ResolveString(23926), UBotType.String) {  Options = new[] { "", ResolveString(7048) }, DefaultValue = ResolveString(7048) });
            parameterDefinitions.Add(new UBotParameterDefinition(ResolveString(23964), UBotType.String) {  Options = new[] { "", ResolveString(24002) }, DefaultValue = ResolveString(24002) });
            parameterDefinitions.Add(new UBotParameterDefinition(ResolveString(19960), UBotType.String) {  Options = new[] { "", ResolveString(19974) }, DefaultValue = ResolveString(19974) });
            // The height choices include extraHeightOption, which is set above so it exists before
            // this list is built.
            parameterDefinitions.Add(new UBotParameterDefinition(ResolveString(19984), UBotType.String) {  Options = new[] { "", ResolveString(19974), ResolveString(24014), extraHeightOption }, DefaultValue = ResolveString(19974) });
        }

        /// <summary>
        /// When WarnIfNotActivated returns true, the command returns at once and leaves Studio and
        /// Arguments unchanged.
        /// </summary>
        public void Execute(IUBotStudio studio, Dictionary<string, string> arguments) {
            if (Guards.UpdateManager.WarnIfNotActivated()) {
                return;
            }

            Studio = studio;
            Arguments = arguments;
            try {
                // Dispatcher.Invoke is synchronous, so an exception thrown in ApplyWindowLayout
                // comes back through Invoke and is reported by the catch below instead of being
                // rethrown.
                Application.Current.Dispatcher.Invoke(new Action(ApplyWindowLayout));
            } catch (Exception ex) {
                ErrorReporter.ErrorReporter.Report(this, ex, "", true);
            }
        }

        public Object GetSourceValue() {
            return sourceValue;
        }
        #endregion

        #region Class Helper Methods
        private void ApplyWindowLayout() {
            string[] uiTitle;
            Window mainWindow;
            Boolean showInTaskbar;

            string windowStyle;
            string resizeMode;
            string minWidth;
            string maxWidth;
            string minHeight;
            string maxHeight;
            string width;
            string height;

            IEnumerator<Window> windows;
            Grid layoutGrid;
            IEnumerable<Canvas> canvasQuery;
            IList<Canvas> canvases;
            FrameworkElement gridParent;
            Canvas firstCanvas;

            // Empty entries are dropped, so a doubled separator or a trailing one adds no empty
            // title to match against.
            uiTitle = Arguments[ResolveString(23692)].Split(new[] { ResolveString(8944) }, StringSplitOptions.RemoveEmptyEntries);
            // bool.Parse accepts only true or false, ignoring case and surrounding whitespace; any
            // other value throws.
            showInTaskbar = bool.Parse(Arguments[ResolveString(23770)]);
            windowStyle = Arguments[ResolveString(12546)];
            resizeMode = Arguments[ResolveString(23804)];
            minWidth = Arguments[ResolveString(23854)];
            maxWidth = Arguments[ResolveString(23890)];
            minHeight = Arguments[ResolveString(23926)];
            maxHeight = Arguments[ResolveString(23964)];
            width = Arguments[ResolveString(19960)];
            height = Arguments[ResolveString(19984)];
            mainWindow = Application.Current.MainWindow;

            // The main window is excluded, and titles are compared exactly and case-sensitively.
            // Because SelectMany yields a window once for each matching title, a title listed
            // twice makes the same window go through the loop twice.
            windows = System.Linq.Enumerable.SelectMany(Application.Current.Windows.Cast<Window>(), window => uiTitle.Where(title => !Equals(mainWindow, window) && title == window.Title), (window, title) => window).GetEnumerator();
            try {
                while (windows.MoveNext()) {
                    Window w = windows.Current;
                    w.ShowInTaskbar = showInTaskbar;
                    layoutGrid = w.FindName(ResolveString(24194)) as Grid;
                    canvasQuery = UtilityHelpers.GetVisualDescendants<Canvas>(layoutGrid);
                    // A result that is already a list is reused, so the query is not enumerated a
                    // second time.
                    if (canvasQuery is IList<Canvas>) {
                        canvases = canvasQuery as IList<Canvas>;
                    } else {
                        canvases = canvasQuery.ToList();
                    }
                    // A window with no canvas under the grid keeps its layout, but ShowInTaskbar
                    // has already been set above.
                    if (!canvases.Any()) {
                        continue;
                    }
                    w.WindowStyle = UtilityHelpers.ParseEnumValue<WindowStyle>(windowStyle);
                    w.ResizeMode = UtilityHelpers.ParseEnumValue<ResizeMode>(resizeMode);
                    // The size options include an empty choice, which leaves that size as it is.
                    // Any throw on the dispatcher ends the whole pass, so windows after the failing
                    // one keep their old layout.
                    if (minWidth != "") { w.MinWidth = double.Parse(minWidth, NumberStyles.Any); }
                    if (maxWidth != "") { w.MaxWidth = double.Parse(maxWidth, NumberStyles.Any); }
                    if (minHeight != "") { w.MinHeight = double.Parse(minHeight, NumberStyles.Any); }
                    if (maxHeight != "") { w.MaxHeight = double.Parse(maxHeight, NumberStyles.Any); }
                    // The width and height values are applied twice: once to the grid's parent and
                    // once to the first canvas. For example, a width of "800" sets both to 800.
                    // NumberStyles.Any with the current culture also accepts group separators, so
                    // "1,200" parses to 1200 in an en-US culture.
                    gridParent = layoutGrid.Parent as FrameworkElement;
                    if (width != "") { gridParent.Width = double.Parse(width, NumberStyles.Any); }
                    if (height != "") { gridParent.Height = double.Parse(height, NumberStyles.Any); }
                    // The first canvas is taken in the order that GetVisualDescendants returned.
                    firstCanvas = canvases.ElementAt(0);
                    if (width != "") { firstCanvas.Width = double.Parse(width, NumberStyles.Any); }
                    if (height != "") { firstCanvas.Height = double.Parse(height, NumberStyles.Any); }
                }
            } finally {
                if (windows != null) { windows.Dispose(); }
            }
        }

        /// <summary>
        /// Every name, option and key in this command comes through this lookup, so the ids used
        /// here must match the entries in the table.
        /// </summary>
        internal static string ResolveString(int id) {
            return StringResources.StringTable.Get(id);
        }
        #endregion
    }
}
