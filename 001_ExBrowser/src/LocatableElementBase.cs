/*
 * Abstract base that holds an optional ILocatable; the parameterless constructor leaves it null,
 * and subclasses read it back through GetLocatable.
 */
using OpenQA.Selenium;

internal abstract class LocatableElementBase {
	private ILocatable _locatable;

	protected LocatableElementBase(ILocatable locatable) {
		_locatable = locatable;
	}

	protected LocatableElementBase() {
	}

	protected ILocatable GetLocatable() {
		return _locatable;
	}
}
