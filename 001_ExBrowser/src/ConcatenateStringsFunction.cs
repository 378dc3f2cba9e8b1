/*
 * A UBot function that joins its two string parameters as resolved prefix, first value, resolved
 * separator, second value, and exposes the result through ReturnValue. A first value that contains
 * a certain resolved string is refused with a reported error. In that case returnValue is left as
 * the previous call set it, or null if nothing succeeded yet.
 */
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using UBotPlugin;

internal sealed class ConcatenateStringsFunction : UBotPlugin.IUBotFunction
{
    private string returnValue;
    private readonly List<UBotPlugin.UBotParameterDefinition> parameterDefinitions = new List<UBotPlugin.UBotParameterDefinition>();

    public ConcatenateStringsFunction()
    {
        parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017462151), UBotPlugin.UBotType.String));
        parameterDefinitions.Add(new UBotPlugin.UBotParameterDefinition(ResourceStringLoader.ResolveString(2017462267), UBotPlugin.UBotType.String));
    }

    public UBotPlugin.UBotType ReturnValueType
    {
        get { return UBotPlugin.UBotType.String; }
    }

    public string Category
    {
        get { return ResourceStringLoader.ResolveString(2017462120); }
    }

    public string FunctionName
    {
        get { return ResourceStringLoader.ResolveString(2017462252); }
    }

    public object ReturnValue
    {
        get { return returnValue; }
    }

    public IEnumerable<UBotPlugin.UBotParameterDefinition> ParameterDefinitions
    {
        get { return parameterDefinitions; }
    }

    public UBotPlugin.UBotVersion UBotVersion
    {
        get { return UBotPlugin.UBotVersion.Standard; }
    }
    public void Execute(UBotPlugin.IUBotStudio ubotStudio, Dictionary<string, string> parameters)
    {
        // Only the first parameter is checked, so the second is appended whatever it contains.
        if (parameters[ResourceStringLoader.ResolveString(2017462151)].Contains(ResourceStringLoader.ResolveString(2017462220)))
        {
            ErrorReporter.Report(ResourceStringLoader.ResolveString(2017461812));
            return;
        }
        // For first value a and second value b, the result is prefix + a + separator + b. Both
        // constants are resolved on each call.
        returnValue = ResourceStringLoader.ResolveString(2017479079) + parameters[ResourceStringLoader.ResolveString(2017462151)] + ResourceStringLoader.ResolveString(2017479573) + parameters[ResourceStringLoader.ResolveString(2017462267)];
    }
}
