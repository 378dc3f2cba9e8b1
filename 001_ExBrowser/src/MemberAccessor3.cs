/*
 * Reads and writes one reflected member through getter and setter delegates.
 * DelegateFactoryProvider's factory builds each delegate on first use, and the accessor keeps it
 * in a field for later calls. Any exception from building or calling a delegate is rethrown as
 * JsonSerializationException, which carries the member name, the target type and the original
 * exception.
 */
using System;
using System.Globalization;
using System.Reflection;

internal sealed class MemberAccessor3 : IValueProvider
{
    private readonly MemberInfo member;
    private Func<object, object> getter;
    private Action<object, object> setter;

    public MemberAccessor3(MemberInfo member)
    {
        ArgumentGuard.ThrowIfNull(member, ResourceStringLoader.ResolveString(2017535259));
        this.member = member;
    }

    public void SetValue(object target, object value)
    {
        try
        {
            // The getter and setter are built independently, so a member that is only read never
            // gets a setter.
            if (setter == null)
            {
                setter = DelegateFactoryProvider.GetFactory().CreateSetter<object>(member);
            }
            setter(target, value);
        }
        catch (Exception exception)
        {
            throw new JsonSerializationException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017535244), CultureInfo.InvariantCulture, member.Name, target.GetType()), exception);
        }
    }

    public object GetValue(object target)
    {
        try
        {
            if (getter == null)
            {
                getter = DelegateFactoryProvider.GetFactory().CreateGetter<object>(member);
            }
            return getter(target);
        }
        catch (Exception exception)
        {
            throw new JsonSerializationException(TextHelpers.FormatWith(ResourceStringLoader.ResolveString(2017535321), CultureInfo.InvariantCulture, member.Name, target.GetType()), exception);
        }
    }
}
