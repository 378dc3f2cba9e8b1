/*
 * A UBot function that reports whether the name of any subkey under the Windows Uninstall registry
 * key contains the chosen operating-system word, ignoring case. It returns a tagged string with 是
 * for a match and 否 otherwise, including when neither key can be opened.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using UBotPlugin;

sealed class RegistryProgramCheckFunction : IUBotFunction
{
    public RegistryProgramCheckFunction()
    {
        UBotParameterDefinition osDefinition = new UBotParameterDefinition(@"操作系统类型", UBotType.String);
        osDefinition.Options = new string[] { "Android", "iOS" };
        this._parameters.Add(osDefinition);
    }

    private List<UBotParameterDefinition> _parameters = new List<UBotParameterDefinition>();

    /// <summary>
    /// Null until Execute has run.
    /// </summary>
    private string _result;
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
            return @"webdriver";
        }
    }

    public string FunctionName
    {
        get
        {
            return @"检查AppiumNode客户端";
        }
    }

    public object ReturnValue
    {
        get
        {
            return this._result;
        }
    }

    public IEnumerable<UBotParameterDefinition> ParameterDefinitions
    {
        get
        {
            return this._parameters;
        }
    }

    public void Execute(IUBotStudio studio, Dictionary<string, string> inputValues)
    {
        // Lowercasing both the option and each subkey name makes the Contains test
        // case-insensitive; ToLower uses the current culture.
        var test = inputValues["操作系统类型"].ToLower();
        // The WOW6432Node path is tried first, and the other path only when the first returns
        // null, so only one key is ever searched.
        var keyToCheck = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall") ?? Registry.LocalMachine.OpenSubKey(@"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
        if (keyToCheck == null)
        {
            this._result =  @"<String:" + "否" + ">";
            return;
        }

        // Only subkey names are compared, not their values. Example: choosing Android matches any
        // subkey whose name contains android in any case.
        if (keyToCheck.GetSubKeyNames().Any(skn_ => skn_.ToLower().Contains(test)))
        {
            this._result = @"<String:" + "是" + ">";
        }
        else
        {
            this._result =  @"<String:" + "否" + ">";
        }
    }

    public UBotVersion UBotVersion
    {
        get
        {
            return UBotVersion.Standard;
        }
    }
    #endregion
}
