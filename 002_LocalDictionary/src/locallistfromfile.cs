/*
 * Script command that reads a text file line by line into one of the calling thread's named lists,
 * appending if the name exists and creating the list if not. Like the other list commands it needs
 * init local list to have run on this thread first.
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
    public class locallistfromfile : IUBotCommand
    {
        private object _lockit = new object();
        private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
        public locallistfromfile()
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
            get { return "local list from file"; }
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {

                string listName_ = parameters["list name"];
                string filePath = parameters["file path"];
                int managedThreadId = Thread.CurrentThread.ManagedThreadId;

                // An existing list keeps its items and the file's lines go after them, so loading
                // the same file twice doubles the list.
                if (CoList.VarLists[managedThreadId.ToString()].ContainsKey(listName_))
                {
                    using (var stream = File.OpenRead(filePath))
                    using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8, true))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            CoList.VarLists[managedThreadId.ToString()][listName_].Add(line);
                        }
                    }
                }
                else
                {
                    // The list is registered before the file opens, so a missing or unreadable
                    // file throws but leaves this empty list in place.
                    CoList.VarLists[managedThreadId.ToString()].Add(listName_, new List<string>());

                    using (FileStream stream = System.IO.File.OpenRead(filePath))
                    {
                        using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8, true))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                CoList.VarLists[managedThreadId.ToString()][listName_].Add(line);
                            }
                        }
                    }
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
