/*
 * Script command that gives the calling thread a fresh, empty set of named lists, keyed by its
 * managed thread id rather than the thread name the dictionary commands use.
 */
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using UBotPlugin;

//custom
using LocalDictionary;

namespace LocalDictionary
{
    public class initlocallist : IUBotCommand
    {
        private object _lockit = new object();
        private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
        public initlocallist()
        {
        }


        public string Category
        {
            get { return "Valvilio Dictionary Commands"; }
        }

        public string CommandName
        {
            get { return "init local list"; }
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
                int managedThreadId = Thread.CurrentThread.ManagedThreadId;


                // Running it again discards every list the thread already had.
                if (CoList.VarLists.ContainsKey(managedThreadId.ToString()))
                {
                    CoList.VarLists.Remove(managedThreadId.ToString());
                }

                // The other list commands index this entry directly, so it must exist first;
                // without it they throw, and the list functions return the error message instead.
                CoList.VarLists.Add(managedThreadId.ToString(), new Dictionary<string, List<string>>());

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
