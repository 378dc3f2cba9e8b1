/*
 * Plugin function with one string parameter that checks whether a file exists at that path. If it
 * does, the result is the path between two resolved strings; if not, the result is only the
 * closing string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UBotPlugin;

internal sealed class FileExistsFunction2 : IUBotFunction
{
    /// <summary>
    /// Null until Execute first runs; each call overwrites it.
    /// </summary>
    private string returnValue;

    private readonly List<UBotParameterDefinition> parameterDefinitions;

    public UBotType ReturnValueType
    {
        get
        {
            return UBotType.String;
        }
    }

    public string Category
    {
        get
        {
            return ResourceStringLoader.ResolveString(2017492155);
        }
    }

    public string FunctionName
    {
        get
        {
            return ResourceStringLoader.ResolveString(2017460426);
        }
    }

    public object ReturnValue
    {
        get
        {
            return this.returnValue;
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

    public FileExistsFunction2()
    {
        this.parameterDefinitions = new List<UBotParameterDefinition>();
        // The parameter is declared under the same resolved key that Execute reads, so the host's
        // value is found under that name.
        this.parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017460437), UBotType.String));
    }

    public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
    {
        // The dictionary indexer throws KeyNotFoundException when the host passes no entry under
        // this key.
        string text = parameters[ResourceStringLoader.ResolveString(2017460437)];
        // File.Exists returns false rather than throwing for a null, empty or malformed path, or
        // when access is denied, so all of those take the second branch.
        if (File.Exists(text))
        {
            this.returnValue = ResourceStringLoader.ResolveString(2017479149) + text + ResourceStringLoader.ResolveString(2017479573);
            return;
        }

        this.returnValue = ResourceStringLoader.ResolveString(2017479573);
    }
}
