// Stand-in for the host program's plug-in API (the UBotPlugin namespace), which is not to be had.
// It holds only the members that the plug-ins in this repository call; the host example in
// stubs/PluginHost implements IUBotStudio and drives the commands and functions.
using System.Collections.Generic;

namespace UBotPlugin
{
    public enum UBotType
    {
        String, Text, UBotVariable, UBotList, UBotTable, List, Dictionary,
        Bool, Boolean, TrueFalse, Int, Number, Numeric, Decimal, DateTime, Unknown
    }

    public enum UBotVersion
    {
        Standard, Professional, Developer, UBotStudio, Studio2, V5, x86, All
    }

    public class UBotParameterDefinition
    {
        public UBotParameterDefinition(string name, UBotType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public UBotType Type { get; }
        public IEnumerable<string> Options { get; set; }
        public object DefaultValue { get; set; }
    }

    public interface IUBotStudio
    {
        string GetVariable(string name);
        void SetVariable(string name, string value);
        void SetList(string name, List<string> list);
        void SetTable(string name, string[,] table);
        void RunScript(string script);
    }

    public interface IUBotCommand
    {
        string CommandName { get; }
        string Category { get; }
        IEnumerable<UBotParameterDefinition> ParameterDefinitions { get; }
        bool IsContainer { get; }
        UBotVersion UBotVersion { get; }
        void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters);
    }

    public interface IUBotFunction
    {
        string FunctionName { get; }
        string Category { get; }
        IEnumerable<UBotParameterDefinition> ParameterDefinitions { get; }
        object ReturnValue { get; }
        UBotType ReturnValueType { get; }
        UBotVersion UBotVersion { get; }
        void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters);
    }
}
