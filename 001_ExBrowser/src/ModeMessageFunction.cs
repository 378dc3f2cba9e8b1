/*
 * Plugin function that takes a choice among seven resolved options plus a second string. It
 * returns that string wrapped in a prefix picked by the choice and followed by a common suffix.
 * Execute compares the chosen option with each resolved option in turn, and a choice that matches
 * none yields the suffix alone. The suffix is the same resolved string that GreetingFunction2 ends
 * with.
 */
using System.Collections.Generic;
using UBotPlugin;
using System;

// ReSharper disable CheckNamespace
sealed class ModeMessageFunction : IUBotFunction
{
    private string returnValue;
    /// <summary>
    /// The Options array is what the host offers for the first parameter. Its order does not affect
    /// Execute, which matches by value.
    /// </summary>
    private readonly List<UBotParameterDefinition> parameters =
        new List<UBotParameterDefinition>
            {
                new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017492885), UBotType.String) {Options = new[]
                                                                       {
                                                                           ResourceStringLoader.ResolveString(2017492866),
                                                                           ResourceStringLoader.ResolveString(2017492983),
                                                                           ResourceStringLoader.ResolveString(2017492972),
                                                                           ResourceStringLoader.ResolveString(2017492928),
                                                                           ResourceStringLoader.ResolveString(2017492533),
                                                                           ResourceStringLoader.ResolveString(2017492521),
                                                                           ResourceStringLoader.ResolveString(2017492507),
                                                                       }},
                new UBotParameterDefinition(ResourceStringLoader.ResolveString(2017485108), UBotType.String),
            };

    public ModeMessageFunction()
    {
    }

    public UBotType ReturnValueType
    {
        get { return UBotType.String; }
    }

    public string Category
    {
        get { return ResourceStringLoader.ResolveString(2017492491); }
    }

    public string FunctionName
    {
        get { return ResourceStringLoader.ResolveString(2017492586); }
    }

    public object ReturnValue
    {
        // Null until Execute runs; every call replaces it.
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
        // Both lookups use the indexer, so a missing parameter throws KeyNotFoundException before
        // any result is set.
        string data = parameterValues[ResourceStringLoader.ResolveString(2017492885)];
        string xpath = parameterValues[ResourceStringLoader.ResolveString(2017485108)];

        // String equality here is ordinal and case-sensitive, so only an exact option value
        // selects a prefix. If two resolved options were equal, the earlier check would win.
        if (data == ResourceStringLoader.ResolveString(2017492983))
        {
            // Choosing the second listed option, for example, returns its prefix, then the second
            // parameter's text unchanged, then the suffix.
            returnValue = ResourceStringLoader.ResolveString(2017492552) + xpath + ResourceStringLoader.ResolveString(2017479573);
        }
        else if (data == ResourceStringLoader.ResolveString(2017492972))
        {
            returnValue = ResourceStringLoader.ResolveString(2017492670) + xpath + ResourceStringLoader.ResolveString(2017479573);
        }
        else if (data == ResourceStringLoader.ResolveString(2017492928))
        {
            returnValue = ResourceStringLoader.ResolveString(2017492627) + xpath + ResourceStringLoader.ResolveString(2017479573);
        }
        else if (data == ResourceStringLoader.ResolveString(2017492533))
        {
            returnValue = ResourceStringLoader.ResolveString(2017492717) + xpath + ResourceStringLoader.ResolveString(2017479573);
        }
        else if (data == ResourceStringLoader.ResolveString(2017492521))
        {
            returnValue = ResourceStringLoader.ResolveString(2017492617) + xpath + ResourceStringLoader.ResolveString(2017479573);
        }
        else if (data == ResourceStringLoader.ResolveString(2017492507))
        {
            returnValue = ResourceStringLoader.ResolveString(2017492732) + xpath + ResourceStringLoader.ResolveString(2017479573);
        }
        else if (data == ResourceStringLoader.ResolveString(2017492866))
        {
            // The first listed option is tested last; because every test is an exact match, this
            // gives the same result as testing it first unless options repeat.
            returnValue = ResourceStringLoader.ResolveString(2017492674) + xpath + ResourceStringLoader.ResolveString(2017479573);
        }
        else
        {
            // Any other value, including an empty choice, returns just the suffix and drops the
            // second parameter.
            returnValue = ResourceStringLoader.ResolveString(2017479573);
        }
    }
}
