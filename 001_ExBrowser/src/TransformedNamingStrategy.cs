/// <summary>
/// Naming strategy that passes each property name through TextHelpers.ToCamelCase. The constructors
/// only forward their flags to the base setters, and the parameterless one leaves the base
/// defaults.
/// </summary>
internal sealed class TransformedNamingStrategy : NamingStrategyBase {
	public TransformedNamingStrategy(bool processDictionaryKeys, bool overrideSpecifiedNames) {
		SetProcessDictionaryKeys(processDictionaryKeys);
		SetOverrideSpecifiedNames(overrideSpecifiedNames);
	}

	public TransformedNamingStrategy(bool processDictionaryKeys, bool overrideSpecifiedNames, bool processExtensionDataNames) : this(processDictionaryKeys, overrideSpecifiedNames) {
		SetProcessExtensionDataNames(processExtensionDataNames);
	}

	public TransformedNamingStrategy() {
	}

	protected override string ResolvePropertyName(string name) {
		return TextHelpers.ToCamelCase(name);
	}
}
