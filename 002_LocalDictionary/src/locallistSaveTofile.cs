/*
 * Script command that writes one of the calling thread's named lists to a file, one item per line.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Threading;
using UBotPlugin;

//custom
using LocalDictionary;

namespace LocalDictionary
{
    public class locallistSaveTofile : IUBotCommand
    {
        private object _lockit = new object();
        private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
        public locallistSaveTofile()
        {
            _parameters.Add(new UBotParameterDefinition("list name", UBotType.Text));
            _parameters.Add(new UBotParameterDefinition("file path", UBotType.Text));
        }


        public string Category
        {
            get { return "Valvilio Dictionary Commands"; }
        }

        public string CommandName
        {
            get { return "local list save to file"; }
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {

                string listName_ = parameters["list name"];
                string filePath = parameters["file path"];
                int managedThreadId = Thread.CurrentThread.ManagedThreadId;

                // Needs init local list to have run on this thread, or the lookup throws; an
                // unknown list name writes nothing and leaves any existing file untouched.
                if (CoList.VarLists[managedThreadId.ToString()].ContainsKey(listName_))
                {
                    // Creates or overwrites the file in UTF-8 and ends every item with a line
                    // break, so the items "a" and "b" become two lines with a final newline, which
                    // local list from file reads back as the same two items.
                    System.IO.File.WriteAllLines(filePath, CoList.VarLists[managedThreadId.ToString()][listName_]);
                }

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
