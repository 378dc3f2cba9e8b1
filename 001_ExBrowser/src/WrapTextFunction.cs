/*
 * Plugin function that takes one string parameter and returns it between two resolved strings,
 * without checking its content.
 */
using System;
using System.Collections.Generic;
using UBotPlugin;

internal sealed class WrapTextFunction : IUBotFunction
{
    /// <summary>
    /// Null until Execute runs; each call replaces it.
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
            return ResourceStringLoader.ResolveString(2017460405);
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

    public WrapTextFunction()
    {
        this.parameterDefinitions = new List<UBotParameterDefinition>();
        // The parameter is declared under the same resolved key that Execute reads.
        this.parameterDefinitions.Add(new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017460314), UBotType.String));
    }

    public void Execute(IUBotStudio studio, Dictionary<string, string> parameters)
    {
        // Concatenation turns a null value into nothing rather than failing, but a missing key
        // throws KeyNotFoundException.
        this.returnValue = ResourceStringLoader.ResolveString(2017480265) + parameters[ResourceStringLoader.ResolveString(2017460314)] + ResourceStringLoader.ResolveString(2017479573);
    }
}
