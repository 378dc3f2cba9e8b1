/*
 * Script command that splits text on a delimiter string and stores the parts in one of the calling
 * thread's named lists, appending if the name exists. It needs init local list to have run on this
 * thread first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using UBotPlugin;
using System.Linq;

//custom
using LocalDictionary;

namespace LocalDictionary
{
    public class locallistfromtext : IUBotCommand
    {
        private object _lockit = new object();
        private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
        public locallistfromtext()
        {
            _parameters.Add(new UBotParameterDefinition("list name", UBotType.Text));
            _parameters.Add(new UBotParameterDefinition("text", UBotType.Text));
            _parameters.Add(new UBotParameterDefinition("delimiter", UBotType.Text));
        }


        public string Category
        {
            get { return "Valvilio Dictionary Commands"; }
        }

        public string CommandName
        {
            get { return "local list from text"; }
        }

        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {

            string listName_ = parameters["list name"];
            string text = parameters["text"];
            string delim = parameters["delimiter"];
            int managedThreadId = Thread.CurrentThread.ManagedThreadId;

            // No line breaks are treated specially here; splitting "a\r\nb" on "\n" leaves the
            // "\r" on the first part.
            if (CoList.VarLists[managedThreadId.ToString()].ContainsKey(listName_))
            {
                // Empty parts are kept: "a,,b" split on "," adds "a", "" and "b", and a trailing
                // delimiter adds a final empty item.
                CoList.VarLists[managedThreadId.ToString()][listName_].AddRange(text.Split(new string[] { delim }, StringSplitOptions.None));
            }
            else
            {
                CoList.VarLists[managedThreadId.ToString()].Add(listName_, new List<string>());

                // Replaces the empty list added just above with the split result; empty text gives
                // a list of one empty item.
                CoList.VarLists[managedThreadId.ToString()][listName_] = text.Split(new string[] { delim }, StringSplitOptions.None).ToList();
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
