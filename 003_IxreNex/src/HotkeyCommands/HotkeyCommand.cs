/*
 * Lets a script bind keyboard keys to scripts that the host studio runs when the key is pressed.
 * Each new instance declares three parameters and queues, on the WPF dispatcher, attaching a
 * static KeyDown handler to the application's main window. Execute saves the studio and adds or
 * removes one key-to-script binding in a dictionary shared by all instances. On a key press, the
 * handler builds a text from the active modifiers and the key, such as "Control+Shift+Up", and
 * runs the script of every binding whose key text contains it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using UBotPlugin;

namespace HotkeyCommands
{
    class HotkeyCommand : IUBotCommand
    {
        /// <summary>
        /// Only the constructor assigns this, to the empty string, so GetTargetType returns
        /// UBotType.String.
        /// </summary>
        private object _commandTarget;
        /// <summary>
        /// The bindings and the studio that runs them are static and shared by every instance, so
        /// a key handler attached by one instance runs the bindings added through another.
        /// </summary>
        private static Dictionary<string, string> _hotkeys;
        private static object _studio;

        private readonly List<UBotParameterDefinition> _parameterDefinitions;

        public HotkeyCommand()
        {
            _commandTarget = "";
            _parameterDefinitions = new List<UBotParameterDefinition>();

            _parameterDefinitions.Add(new UBotParameterDefinition("Key to monitorr", UBotType.String)
            {
                Options = new[] { "", "Up", "Down", "Left", "Right" }
            });
            _parameterDefinitions[_parameterDefinitions.Count - 1].DefaultValue = "";

            _parameterDefinitions.Add(new UBotParameterDefinition("Command to Run", UBotType.String)
            {
                Options = new[] { "" }
            });
            _parameterDefinitions[_parameterDefinitions.Count - 1].DefaultValue = "";

            _parameterDefinitions.Add(new UBotParameterDefinition("Cmd", UBotType.String)
            {
                Options =
                    new List<string>
                    {
                        "",
                        "Add",
                        "Clear"
                    }
            });
            // With this default, Execute adds a binding unless Cmd is set to something else.
            _parameterDefinitions[_parameterDefinitions.Count - 1].DefaultValue = "Add";

            // Keeps bindings made through earlier instances; the static constructor has already
            // created the dictionary, so this acts only if it was later nulled.
            _hotkeys = _hotkeys ?? new Dictionary<string, string>();

            // Defers attaching to the UI thread, where the main window and its events can be used.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(AttachKeyHandler));
        }

        public void Execute(IUBotStudio processManager, Dictionary<string, string> parameters)
        {
            try
            {
                // Stored statically so the static key handler can reach the studio later.
                _studio = processManager;

                string hotkey = parameters["Key to monitorr"];
                string script = parameters["Command to Run"];
                // Only Cmd is trimmed, so " Up" and "Up" as keys are separate bindings.
                string cmd = parameters["Cmd"].Trim();

                if (_hotkeys == null)
                    _hotkeys = new Dictionary<string, string>();

                // Adding to an existing key replaces its script.
                if (cmd == "Add")
                {
                    // For example "myScript" is stored as "myScript|", while "myScript|" is kept
                    // as is.
                    _hotkeys[hotkey] = script.EndsWith("|") ? script : script + "|";
                }
                else if (_hotkeys.ContainsKey(hotkey))
                {
                    _hotkeys.Remove(hotkey);
                }

            }
            catch (Exception)
            {
            }
        }

        private static void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs ev)
        {
            if (_hotkeys != null && _hotkeys.Any())
            {
                string value = "";

                // Modifier flags print as "Control, Shift", which become "Control+Shift" after the
                // two replacements.
                var modifiers =
                    Keyboard.Modifiers.ToString().Replace(",", "+").Replace(" ", "");

                string pressedKey = ev.Key.ToString();

                // With no modifier held, Keyboard.Modifiers prints "None", so the text is the bare
                // key name, such as "Up".
                if (modifiers != "None")
                    value = modifiers + "+" + pressedKey;
                else
                    value = pressedKey;

                // A binding matches when its key text contains the pressed text, so pressing Up
                // alone matches both "Up" and "Control+Up".
                var commands = _hotkeys.Keys.Where(board => board.Contains(value)).ToList();
                if (commands.Any())
                {
                    // _studio is set by the Execute run that added the binding.
                    foreach (string comm in commands)
                        ((IUBotStudio) _studio).RunScript(_hotkeys[comm]);
                }
            }
        }

        public string Category
        {
            get
            {
                // The suffix depends on whether the runtime type has an interface named
                // IContainerUBotCommand.
                return "ucrthomkngifcmd | " +
                       (this.GetType().GetInterface("IContainerUBotCommand") == null ? "Laço" : "Container");
            }
        }

        public string CommandName
        {
            get { return "irhgcommand-keyboardmonitor"; }
        }

        public string FunctionName
        {
            get { return "Arts"; }
        }

        public object GetCommandTarget()
        {
            return this._commandTarget;
        }


        public bool IsContainer
        {
            get { return false; }
        }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            get { return _parameterDefinitions; }
        }

        public UBotVersion UBotVersion
        {
            get { return UBotVersion.Standard; }
        }

        public UBotType GetTargetType()
        {
            // Picks the type from the target's type name; with the empty-string target the name is
            // "String", so the last branch is taken.
            if (GetCommandTarget().GetType().Name.Contains("List"))
                return UBotType.UBotList;
            else if (GetCommandTarget().GetType().Name.Contains("Array"))
                return UBotType.UBotVariable;
            else
                return UBotType.String;
        }

        /// <summary>
        /// Creates the shared dictionary before any instance or the key handler can use it.
        /// </summary>
        static HotkeyCommand()
        {
            _hotkeys = new Dictionary<string, string>();
        }

        private void AttachKeyHandler()
        {
            // The handler is static, so removing it first leaves one handler however many
            // instances are constructed.
            System.Windows.Application.Current.MainWindow.KeyDown -= new System.Windows.Input.KeyEventHandler(OnKeyDown);
            System.Windows.Application.Current.MainWindow.KeyDown += new System.Windows.Input.KeyEventHandler(OnKeyDown);
        }
    }
}
