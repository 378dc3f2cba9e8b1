using System;
using System.Collections.Generic;
using System.Threading;
using UBotPlugin;
using System.Windows;

//custom
using LocalDictionary;



namespace LocalDictionary
{   
    public class locallistitem : IUBotFunction
    {

        #region Properties

        private string _returnValue = "";
        private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
        public locallistitem()
        {
            //Name the params and set their types.
            _parameters.Add(new UBotParameterDefinition("list name", UBotType.Text));
            _parameters.Add(new UBotParameterDefinition("list index", UBotType.Text));
        }

        public string FunctionName
        {

            //Name of plugin as it will be shown in the DLL list.
            get { return "$local list item"; }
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
        /// Returns the item at a zero-based index in one of this thread's lists.
        /// </summary>
        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {

            string listName = parameters["list name"];
            // Parsed outside the try, so an index that is not a number throws to the caller rather
            // than being returned as text.
            var index = Convert.ToInt32(parameters["list index"]);


            try
            {
                int managedThreadId = Thread.CurrentThread.ManagedThreadId;

                // A missing thread entry, missing list or out-of-range index throws and is caught
                // below.
                _returnValue = CoList.VarLists[managedThreadId.ToString()][listName][index];
            }
            catch (Exception exc)
            {
                // The error message is returned as the value, so callers cannot tell it from a
                // real item.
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
