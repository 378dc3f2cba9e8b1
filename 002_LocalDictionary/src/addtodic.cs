using System.Collections.Generic;
using System.Windows;
using System.Threading;
using UBotPlugin;

//custom
using LocalDictionary;

namespace LocalDictionary
{
    public class addtodic : IUBotCommand
    {
        #region Properties

       
        private object _lockit = new object();
        private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
        public addtodic()
        {


            //Name the params and set their types.
            _parameters.Add(new UBotParameterDefinition("key", UBotType.Text));
            _parameters.Add(new UBotParameterDefinition("value", UBotType.Text));
        }

        public string Category
        {
            //What category the plugin will belong to in the command menu.
            get { return "Valvilio Dictionary Commands"; }
        }


        public string CommandName
        {

            //Name of plugin as it will be shown in the DLL list.
            get { return "local dictionary add"; }
        }

        /// <summary>
        /// Sets key to value in this thread's store, replacing any earlier value.
        /// </summary>
        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            // One lock for all script threads, as they share the store; the thread is named first so
            // that the name used as the store key exists.
            lock (Cocontainer.VarDictionary)
            {
                if (string.IsNullOrEmpty(Thread.CurrentThread.Name) || string.IsNullOrWhiteSpace(Thread.CurrentThread.Name))
                {
                    PluginHelpers.ThreadIdGen();
                }
                PluginHelpers.InitDictionaries();

                var threadId = Thread.CurrentThread.Name;

                // The existence check keeps Add from throwing on a key that is already set.
                if(Cocontainer.VarDictionary[threadId].ContainsKey(parameters["key"]))
                {
                    Cocontainer.VarDictionary[threadId][parameters["key"]] = parameters["value"];
                }
                else
                {
                    Cocontainer.VarDictionary[threadId].Add(parameters["key"], parameters["value"]);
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
