using System;
using System.Reflection;
using System.Globalization;

internal sealed class MemberAccessor : IValueProvider
{
    private readonly MemberInfo member;

    public MemberAccessor(MemberInfo member)
    {
        ArgumentGuard.ThrowIfNull(member, "member");
        this.member = member;
    }

    public void SetValue(object target, object value)
    {
        try
        {
            ReflectionMembers.SetMemberValue(member, target, value);
        }
        catch (Exception ex)
        {
            // Any failure is rethrown with the member name and target type, and the original
            // exception is kept as inner.
            throw new JsonSerializationException("Error setting value of property {0} on value of type '{1}'."
                .FormatWith(CultureInfo.InvariantCulture, member.Name, target.GetType()), ex);
        }
    }

    public object GetValue(object target)
    {
        try
        {
            PropertyInfo property = member as PropertyInfo;
            // This exception is thrown inside the try, so the catch below wraps it like any other
            // failure.
            if (property != null && property.PropertyType.IsByRef)
                throw new InvalidOperationException("Cannot read setter only property {0}.".FormatWith(CultureInfo.InvariantCulture, property));
            return ReflectionMembers.GetMemberValue(member, target);
        }
        catch (Exception ex)
        {
            throw new JsonSerializationException("Error reading value of property {0} on value of type '{1}'."
                .FormatWith(CultureInfo.InvariantCulture, member.Name, target.GetType()), ex);
        }
    }
};
