/*
 * Returns a greeting built from one string parameter. The constructor registers that parameter
 * under the name "String" with default "World", and Execute reads the same key, so with the
 * default the result is "Hello World from ExBrowser!".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UBotPlugin;

internal sealed class GreetingFunction : IUBotFunction
{
    private readonly List<UBotParameterDefinition> parameters = new List<UBotParameterDefinition>();

    private string returnValue;

    public GreetingFunction()
    {

        UBotParameterDefinition name = new UBotParameterDefinition("String", UBotType.String)
        {
            DefaultValue = "World"
        };

        this.parameters.Add(name);
    }

    public UBotType ReturnValueType { get => UBotType.String; }
    public string Category { get => "ExBrowser"; }
    public string FunctionName { get => "Hello World"; }
    public object ReturnValue { get => this.returnValue; }

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions { get => this.parameters; }
    public UBotVersion UBotVersion { get => UBotVersion.Standard; }

    public void Execute(IUBotStudio commandService, Dictionary<string, string> arguments)
    {
        // Indexing throws KeyNotFoundException if the arguments lack the "String" key, which must
        // match the registered parameter name.
        this.returnValue = "Hello " + arguments["String"] + " from ExBrowser!";	
    }
}
