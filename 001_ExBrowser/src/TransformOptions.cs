/// <summary>
/// Naming strategy that resolves property names to snake case through TextHelpers.ToSnakeCase. Its
/// constructors forward the dictionary-key, specified-name and extension-data flags, and the
/// parameterless one leaves the base defaults.
/// </summary>
internal sealed class TransformOptions : NamingStrategyBase
{
    public TransformOptions(bool processDictionaryKeys, bool overrideSpecifiedNames)
    {
        SetProcessDictionaryKeys(processDictionaryKeys);
        SetOverrideSpecifiedNames(overrideSpecifiedNames);
    }

    public TransformOptions(bool processDictionaryKeys, bool overrideSpecifiedNames, bool processExtensionDataNames) : this(processDictionaryKeys, overrideSpecifiedNames)
    {
        SetProcessExtensionDataNames(processExtensionDataNames);
    }

    public TransformOptions()
    {
    }

    protected override string ResolvePropertyName(string propName)
    {
        return TextHelpers.ToSnakeCase(propName);
    }
}
