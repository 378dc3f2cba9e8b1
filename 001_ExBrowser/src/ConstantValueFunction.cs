/*
 * Exposes a plugin function that takes no parameters and returns one fixed string from the
 * resource loader; Execute must run before ReturnValue is read, because until then the backing
 * field is null.
 */
using System.Collections.Generic;
using UBotPlugin;

internal sealed class ConstantValueFunction : IUBotFunction
{
    /// <summary>
    /// Never filled, so ParameterDefinitions always yields an empty sequence.
    /// </summary>
    private readonly List<UBotParameterDefinition> parameterDefinition = new List<UBotParameterDefinition>();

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
        get { return ResourceStringLoader.ResolveString(2017460820); }
    }

    public object ReturnValue { get { return returnValue; } }

    private string returnValue;

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions
    { 
        get { return parameterDefinition; }
    }

    public UBotVersion UBotVersion
    { 
        get { return UBotVersion.Standard; } 
    }

    public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
    {
        returnValue = ResourceStringLoader.ResolveString(2017460926);
    }
}
