/*
 * Plugin function that takes one string path and reports whether a file exists there: if it does,
 * the result is the path wrapped between two resource strings, otherwise only the closing resource
 * string.
 */
using System.Collections.Generic;
using System.IO;
using UBotPlugin;

internal sealed class FileExistsFunction : IUBotFunction
{
    private string result;
    private readonly List<UBotParameterDefinition> parameterDefinitions = new List<UBotParameterDefinition>();

    public FileExistsFunction()
    {
        // The parameter name resolved here is the same key Execute later reads back, so the two
        // ids must stay in step.
        parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017492037), UBotType.String));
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
        get { return ResourceStringLoader.ResolveString(2017492115); }
    }

    public object ReturnValue
    {
        get { return result; }
    }

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions
    {
        get { return parameterDefinitions; }
    }

    public UBotVersion UBotVersion
    {
        get { return UBotVersion.Standard; }
    }

    public void Execute(IUBotStudio ubotStudio, Dictionary<string, string> parameters)
    {
        // Throws KeyNotFoundException if the caller leaves out this parameter; File.Exists returns
        // false for null or malformed paths instead of throwing.
        string path = parameters[ResourceStringLoader.ResolveString(2017492037)];

        if (File.Exists(path))
        {
            result = ResourceStringLoader.ResolveString(2017479134) + path + ResourceStringLoader.ResolveString(2017479573);
        }
        else
        {
            result = ResourceStringLoader.ResolveString(2017479573);
        }
    }
}
