using System;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Subclasses build the typed delegates. The MemberInfo overloads below only dispatch to them by
/// member kind.
/// </summary>
internal abstract class MemberAccessFactory {
	public abstract FastInvoker<T, object> CreateMethodCaller<T>(MethodBase p0);
	public abstract CompiledInvoker<object> CreateInvoker(MethodBase p0);
	public abstract Func<T> CreateInstanceFactory<T>(Type p0);
	public abstract Func<T, object> CreateGetter<T>(PropertyInfo p0);
	public abstract Func<T, object> CreateGetter<T>(FieldInfo p0);
	public abstract Action<T, object> CreateSetter<T>(FieldInfo p0);
	public abstract Action<T, object> CreateSetter<T>(PropertyInfo p0);
	protected MemberAccessFactory() {
	}
	/// <summary>
	/// Accepts only properties and fields; any other member kind throws. Properties with a by-ref
	/// type are rejected for getters, and the setter overload performs no such check.
	/// </summary>
	public Func<T, object> CreateGetter<T>(MemberInfo a) {
		PropertyInfo property = a as PropertyInfo;
		if (property != null) {
			if (property.PropertyType.IsByRef) {
				throw new InvalidOperationException(
					TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017576867), CultureInfo.InvariantCulture, property));
			}
			return CreateGetter<T>(property);
		}
		FieldInfo field = a as FieldInfo;
		if (field != null) {
			return CreateGetter<T>(field);
		}
		// Any member that is neither property nor field, such as a method or event, throws a plain
		// Exception.
		throw new Exception(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017580700), CultureInfo.InvariantCulture, a));
	}
	public Action<T, object> CreateSetter<T>(MemberInfo a) {
		PropertyInfo property = a as PropertyInfo;
		if (property != null) {
			// A by-ref property reaches the property setter builder without the check that
			// CreateGetter makes.
			return CreateSetter<T>(property);
		}
		FieldInfo field = a as FieldInfo;
		if (field != null) {
			return CreateSetter<T>(field);
		}
		throw new Exception(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017580771), CultureInfo.InvariantCulture, a));
	}
}
