/*
 * Holds a target Type with an untyped getter and setter delegate, so callers can read and write a
 * member through object references. The class only stores these three values and never invokes the
 * delegates, and all three are null until set.
 */
using System;

internal sealed class PropertyAccessor
{
    private Type _targetType;
    private Func<object, object> _getter;
    private Action<object, object> _setter;

    public PropertyAccessor()
    {
    }

    public Type GetTargetType()
    {
        return _targetType;
    }

    public void SetTargetType(Type value)
    {
        _targetType = value;
    }

    public Func<object, object> GetGetter()
    {
        return _getter;
    }

    public void SetGetter(Func<object, object> value)
    {
        _getter = value;
    }

    public Action<object, object> GetSetter()
    {
        return _setter;
    }

    public void SetSetter(Action<object, object> value)
    {
        _setter = value;
    }
}
