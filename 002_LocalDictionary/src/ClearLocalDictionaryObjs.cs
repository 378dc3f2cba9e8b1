/*
 * Script command that drops the calling thread's key-value store, so later dictionary reads on
 * that thread find no keys until an add, increment or decrement recreates it. Lists kept per
 * managed thread id are left as they are.
 */
using System.Collections.Generic;
using System.Windows;
using UBotPlugin;

//custom
using LocalDictionary;

namespace LocalDictionary
{
    public class ClearLocalDictionaryObjs : IUBotCommand
    {

        private object _lockit = new object();
        /// <summary>
        /// Stays empty, so the command takes no inputs.
        /// </summary>
        private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
        public ClearLocalDictionaryObjs()
        {

        }


        public string Category
        {
            get { return "Valvilio Dictionary Commands"; }
        }

        public string CommandName
        {
            get { return "clear local dictionary"; }
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            PluginHelpers.ClearVarsAndMemory();

        }

        public bool IsContainer
        {
            get { return false; }
        }
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions { get { return _parameters; } }

        public UBotVersion UBotVersion
        {

            get { return UBotVersion.UBotStudio; }
        }
    }
}
