using System;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Reads and writes a field or property through delegates. Each delegate is built on first use and
/// then reused; concurrent first calls may each build one, and the last assignment is kept.
/// </summary>
internal sealed class MemberAccessor2 : IValueProvider {
	private readonly MemberInfo member;
	private Func<object, object> getter;
	private Action<object, object> setter;

	public MemberAccessor2(MemberInfo a) {
		ArgumentGuard.ThrowIfNull(a, ResourceStringLoader.ResolveString(2017535259));
		member = a;
	}
	public void SetValue(object a, object e) {
		// Failures while building or calling the setter are wrapped together with the member name
		// and the target type.
		try {
			if (setter == null) {
				setter = DelegateFactoryProvider.GetFactory().CreateSetter<object>(member);
			}
			setter(a, e);
		} catch (Exception ex) {
			throw new JsonSerializationException(
				TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017535244), CultureInfo.InvariantCulture, member.Name,
				        a.GetType()), ex);
		}
	}
	public object GetValue(object a) {
		try {
			if (getter == null) {
				getter = DelegateFactoryProvider.GetFactory().CreateGetter<object>(member);
			}
			return getter(a);
		} catch (Exception ex) {
			throw new JsonSerializationException(
				TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017535321), CultureInfo.InvariantCulture, member.Name, a.GetType()), ex);
		}
	}
}
