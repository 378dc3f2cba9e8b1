using System;
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;
using System.Windows;

//custom
using LocalDictionary;



namespace LocalDictionary
{   
    public class localdicincre : IUBotCommand
    {

        #region Properties

        private object _lockit = new object();
        private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
        public localdicincre()
        {
            //Name the params and set their types.
            _parameters.Add(new UBotParameterDefinition("key", UBotType.Text));
            
        }

        public string Category
        {
            //What category the plugin will belong to in the command menu.
            get { return "Valvilio Dictionary Commands"; }
        }
        
        public string CommandName
        {

            //Name of plugin as it will be shown in the DLL list.
            get { return "local dictionary increment"; }
        }

        /// <summary>
        /// Adds one to the stored number, e.g. "4" becomes "5"; a missing key starts at "1".
        /// </summary>
        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            // Names the thread and creates its store before the lookup below, under one lock for all
            // script threads, as they share the store.
            lock (Cocontainer.VarDictionary)
            {
                if (string.IsNullOrEmpty(Thread.CurrentThread.Name) || string.IsNullOrWhiteSpace(Thread.CurrentThread.Name))
                {
                    PluginHelpers.ThreadIdGen();
                }
                PluginHelpers.InitDictionaries();

                var threadName = Thread.CurrentThread.Name;
                int currentValue;

                if (Cocontainer.VarDictionary[threadName].ContainsKey(parameters["key"]))
                {
                    // The stored text must parse as an int; text such as "abc" throws, and
                    // int.MaxValue wraps to int.MinValue unchecked.
                    currentValue = Convert.ToInt32(Cocontainer.VarDictionary[threadName][parameters["key"]]) + 1;
                    Cocontainer.VarDictionary[threadName][parameters["key"]] = currentValue.ToString();
                }
                else
                {
                    currentValue = 1;
                    Cocontainer.VarDictionary[threadName].Add(parameters["key"], currentValue.ToString());
                }
            }

        }

        public bool IsContainer { get { return false; } }

        public IEnumerable<UBotParameterDefinition> ParameterDefinitions { get { return _parameters; } }

        public UBotVersion UBotVersion
        {

            get { return UBotVersion.UBotStudio; }
        }
        #endregion
    }
}
