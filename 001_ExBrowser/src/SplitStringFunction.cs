/*
 * Host function that splits its single string parameter into a list with MessageHelper.SplitToList
 * and returns it through ReturnValue as a UBot list. Execute stores the list in an instance field,
 * so ReturnValue is meant to be read after Execute. It returns null before the first call, and
 * each later call replaces the previous list.
 */
using System.Collections.Generic;
using UBotPlugin;
namespace ExBrowser
{
    internal sealed class SplitStringFunction : IUBotFunction
    {
        /// <summary>
        /// Holds the result of the most recent Execute on this instance.
        /// </summary>
        private List<string> values;
        private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();
        public SplitStringFunction()
        {
            this.parameterDefinitions.Add(new UBotParameterDefinition("delimitedString", UBotType.String));
        }
        public bool IsAsync()
        {
            return false;
        }
        public string Category
        {
            get
            {
                return "Utility";
            }
        }
        public string FunctionName
        {
            get
            {
                return "SplitStringToList";
            }
        }
        public IEnumerable<UBotParameterDefinition> ParameterDefinitions
        {
            get
            {
                return this.parameterDefinitions;
            }
        }
        public UBotVersion UBotVersion
        {
            get
            {
                return UBotVersion.Standard;
            }
        }
        public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
        {
            // A missing "delimitedString" key makes the dictionary indexer throw
            // KeyNotFoundException before any split happens.
            this.values = MessageHelper.SplitToList(parameters["delimitedString"]);
        }
        public object ReturnValue
        {
            get
            {
                return this.values;
            }
        }
        public UBotType ReturnValueType
        {
            get
            {
                return UBotType.UBotList;
            }
        }
    }
}
