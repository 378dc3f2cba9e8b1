/*
 * Attribute, allowed once per class or interface, that carries an IsEnabled flag; the message
 * constructor passes its text to the base and leaves the flag false.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
internal sealed class EnabledAttribute : JsonContainerAttribute {
	private bool _value;
	public EnabledAttribute() {
	}

	public EnabledAttribute(bool isEnabled) {
		_value = isEnabled;
	}

	public EnabledAttribute(string message)
	:base(message) {
	}

	public bool IsEnabled {
		get { return _value; }
		set { _value = value; }
	}
}
