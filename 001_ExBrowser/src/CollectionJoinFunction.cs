/*
 * A UBot function that applies a regular expression to the input string and returns every match
 * joined with no separator. The constructor registers the two parameters, Execute stores the
 * result, and the host reads it afterwards through ReturnValue.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UBotPlugin;

sealed class CollectionJoinFunction : IUBotFunction
{
    public CollectionJoinFunction()
    {
        UBotParameterDefinition mCustomstring = new UBotParameterDefinition(@"Customstring", UBotType.String);
        UBotParameterDefinition mPattern = new UBotParameterDefinition(@"Pattern", UBotType.String);
        this._parameters.Add(mCustomstring);
        this._parameters.Add(mPattern);
    }

    private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
    /// <summary>
    /// Null until Execute has run.
    /// </summary>
    private string _result;

    public UBotType ReturnValueType
    {
        get { return UBotType.String; }
    }

    public string Category
    {
        get { return @"字符串"; }
    }

    public string FunctionName
    {
        get { return @"指定字符截取"; }
    }

    public object ReturnValue
    {
        get
        {
            return this._result;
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
        // The pattern is compiled on every call, and an invalid pattern throws ArgumentException
        // out of Execute. Example: pattern \d+ on a1b22 gives 122.
        MatchCollection matches = new Regex(inputValues["Pattern"]).Matches(inputValues["Customstring"]);
        StringBuilder builder = new StringBuilder();
        foreach (Match match in matches)
        {
            // Append(object) calls Match.ToString, which returns the matched text.
            builder.Append(match);
        }
        this._result = builder.ToString();
    }
}
