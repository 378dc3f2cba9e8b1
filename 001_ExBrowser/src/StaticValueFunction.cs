/*
 * A uBot function in the Browser category that declares no parameters; when executed, it only sets
 * its string return value to a fixed message asking for a license code.
 */
using System.Collections.Generic;
using UBotPlugin;

internal sealed class StaticValueFunction : IUBotFunction
{
    /// <summary>
    /// Stays null until Execute runs.
    /// </summary>
    string result;
    private readonly List<UBotParameterDefinition> parameterDefinitions =
        new List<UBotParameterDefinition>();
    public UBotType ReturnValueType => UBotType.String;

    public string Category => "Browser";

    public string FunctionName => "UpgradeExBrowser";

    public object ReturnValue => result;

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions => parameterDefinitions;

    public UBotVersion UBotVersion => UBotVersion.Standard;

    public void Execute(IUBotStudio uBotStudio, Dictionary<string, string> parameters)
    {
        result = "Please call the UpgradeExBrowser function with a proper license code parameter!";
    }
}
