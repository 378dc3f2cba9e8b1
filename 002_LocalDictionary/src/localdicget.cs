using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;
using System.Windows;

//custom
using LocalDictionary;



namespace LocalDictionary
{   
    public class localdicget : IUBotFunction
    {

        #region Properties

        private string _returnValue = "";
        private object _lockit = new object();
        private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
        public localdicget()
        {
            //Name the params and set their types.
            _parameters.Add(new UBotParameterDefinition("key", UBotType.Text));
            
        }

        public string FunctionName
        {

            //Name of plugin as it will be shown in the DLL list.
            get { return "$local dictionary get"; }
        }
        public object ReturnValue
        {
            //What the plugin is to return. Syntax "#objectname#".
            get { return _returnValue; }
        }

        public UBotType ReturnValueType
        {
            //What the plugins return value type will be. (Text, INT, DateTime, ENUM)
            get { return UBotType.Text; }
        }

        public string Category
        {
            //What category the plugin will belong to in the command menu.
            get { return "Valvilio Dictionary Functions"; }
        }

        /// <summary>
        /// Runs per call on the calling script thread; the lock, one for all script threads, gives
        /// the thread a name before the name is used as the store key.
        /// </summary>
        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            lock (Cocontainer.VarDictionary)
            {
                // A thread that has no name yet gets one, so every later call from it reaches the
                // same store.
                if (string.IsNullOrEmpty(Thread.CurrentThread.Name) || string.IsNullOrWhiteSpace(Thread.CurrentThread.Name))
                {
                    PluginHelpers.ThreadIdGen();
                }
                // Creates an empty store for this thread if none exists, so the lookup below finds
                // an entry.
                PluginHelpers.InitDictionaries();

                string key = parameters["key"];

                try
                {
                    var threadName = Thread.CurrentThread.Name;

                    // A missing key returns empty text, not this instance's previous value.
                    _returnValue = "";
                    if (Cocontainer.VarDictionary[threadName].ContainsKey(key))
                    {
                        _returnValue = Cocontainer.VarDictionary[threadName][key];
                    }

                }
                catch (Exception exc)
                {
                    // Any failure is returned as the message text, so the script sees it as an
                    // ordinary value.
                    _returnValue = exc.Message;
                }
            }


        }
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions { get { return _parameters; } }
        public UBotVersion UBotVersion
        {
            get { return UBotVersion.UBotStudio; }
        }
        #endregion
    }
}
