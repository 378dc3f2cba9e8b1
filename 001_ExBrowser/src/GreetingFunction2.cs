/*
 * Plugin function that builds a string from one string parameter by wrapping it in a resolved
 * prefix and suffix.
 */
using System.Collections.Generic;
using UBotPlugin;

// ReSharper disable CheckNamespace
sealed class GreetingFunction2 : IUBotFunction
{
    private string returnValue;
    private readonly List<UBotParameterDefinition> parameters =
        new List<UBotParameterDefinition>
            {
                new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017461768), UBotType.String),
            };

    public GreetingFunction2()
    {
    }

    public UBotType ReturnValueType
    {
        get { return UBotType.String; }
    }

    public string Category
    {
        get { return ResourceStringLoader.ResolveString(2017492155); }
    }

    public string FunctionName
    {
        get { return ResourceStringLoader.ResolveString(2017461887); }
    }

    public object ReturnValue
    {
        // Null until Execute has run; each call overwrites the previous result.
        get { return returnValue; }
    }

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions
    {
        get { return parameters; }
    }

    public UBotVersion UBotVersion
    {
        get { return UBotVersion.Standard; }
    }

    public void Execute(IUBotStudio iUBotStudio, Dictionary<string, string> parameterValues)
    {
        // The dictionary indexer throws KeyNotFoundException if the host left this parameter out.
        string name = parameterValues[ResourceStringLoader.ResolveString(2017461768)];
        // An empty name yields only the suffix. A null name is not empty, so it takes the first
        // branch and concatenates as an empty string.
        if (name != string.Empty)
        {
            returnValue = ResourceStringLoader.ResolveString(2017478708) + name + ResourceStringLoader.ResolveString(2017479573);
        }
        else
        {
            returnValue = ResourceStringLoader.ResolveString(2017479573);
        }
    }
}
