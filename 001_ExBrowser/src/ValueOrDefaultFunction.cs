/*
 * A UBot function that returns its input as a tagged string and replaces an empty input with 是.
 * Execute stores the result, and the host reads it through ReturnValue.
 */
using System.Collections.Generic;
using UBotPlugin;

sealed class ValueOrDefaultFunction : IUBotFunction
{
    public ValueOrDefaultFunction()
    {
        UBotParameterDefinition mCustomstring = new UBotParameterDefinition(@"Customstring", UBotType.String);
        this._parameters.Add(mCustomstring);
    }

    private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
    /// <summary>
    /// Null until Execute has run.
    /// </summary>
    private string _returnValue;

    public UBotType ReturnValueType
    {
        get { return UBotType.String; }
    }

    public string Category
    {
        get { return @"Browser"; }
    }

    public string FunctionName
    {
        get { return @"是否为空白内容"; }
    }

    public object ReturnValue
    {
        get
        {
            return this._returnValue;
        }
    }

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions
    {
        get { return this._parameters; }
    }

    public UBotVersion UBotVersion
    {
        get { return UBotVersion.Standard; }
    }

    public void Execute(IUBotStudio studio, Dictionary<string, string> inputValues)
    {
        string value = inputValues["Customstring"];
        // Only the exact empty string is replaced; whitespace and null are kept. Example: empty
        // input gives <String:是>, abc gives <String:abc>, and null gives <String:>.
        if (value == string.Empty)
        {
            value = "是";
        }
        this._returnValue = @"<String:" + value + ">";
    }
}
