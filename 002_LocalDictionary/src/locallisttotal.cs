using System;
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;
using System.Windows;

//custom
using LocalDictionary;



namespace LocalDictionary
{   
    public class locallisttotal : IUBotFunction
    {

        #region Properties

        private string _returnValue = "";
        private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
        public locallisttotal()
        {
            //Name the params and set their types.
            _parameters.Add(new UBotParameterDefinition("list name", UBotType.Text));
        }

        public string FunctionName
        {

            //Name of plugin as it will be shown in the DLL list.
            get { return "$local list total"; }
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
        /// Returns the item count of one of this thread's lists as text.
        /// </summary>
        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {

            string listName = parameters["list name"];

            try
            {
                int managedThreadId = Thread.CurrentThread.ManagedThreadId;

                // Throws when init local list was not run on this thread or the list does not
                // exist; the catch below returns the message.
                _returnValue = CoList.VarLists[managedThreadId.ToString()][listName].Count.ToString();
            }
            catch (Exception exc)
            {
                _returnValue = exc.Message;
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
