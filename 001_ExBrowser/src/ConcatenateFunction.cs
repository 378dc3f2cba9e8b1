/*
 * A UBot function that builds a tagged descriptor string from a browser type and a URL; it does
 * not open anything itself. The defaults are set on the parameter definitions, Execute stores the
 * composed text, and the host reads it through ReturnValue.
 */
using System.Collections.Generic;
using UBotPlugin;

sealed class ConcatenateFunction : IUBotFunction
{
    public ConcatenateFunction()
    {
        UBotParameterDefinition mBrowserSelect = new UBotParameterDefinition(@"Browser Type", UBotType.String);
        UBotParameterDefinition mUrl = new UBotParameterDefinition(@"Url", UBotType.String);
        mBrowserSelect.DefaultValue = @"ChromeSelenium";
        mUrl.DefaultValue = @"http://www.google.com";
        this._parameters.Add(mBrowserSelect);
        this._parameters.Add(mUrl);
    }
    private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();
    /// <summary>
    /// Null until Execute has run.
    /// </summary>
    private string _returnValue;
    #region IUBotFunction 成员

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
            return @"Browser";
        }
    }

    public string FunctionName
    {
        get
        {
            return @"Open Browser";
        }
    }

    public object ReturnValue
    {
        get
        {
            return this._returnValue;
        }
    }

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions
    {
        get
        {
            return this._parameters;
        }
    }

    public UBotVersion UBotVersion
    {
        get
        {
            return UBotVersion.Standard;
        }
    }

    public void Execute(IUBotStudio studio, Dictionary<string, string> inputValues)
    {
        _returnValue = @"<Browser:" + inputValues[@"Browser Type"] + @"><Address:" + inputValues[@"Url"] + @">";
    }

    #endregion
}
