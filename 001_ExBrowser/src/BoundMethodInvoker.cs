/*
 * Pairs a fixed target object with a FastInvoker, so callers can invoke the wrapped method on that
 * target by passing only the argument array.
 */
using System;
using JetBrains.Annotations;

internal sealed class BoundMethodInvoker
{
    [NotNull] private readonly object target;

    [NotNull] private readonly FastInvoker<object, object> invoker;

    public BoundMethodInvoker([NotNull] object target, [NotNull] FastInvoker<object, object> invoker)
    {
        this.target = target;
        this.invoker = invoker;
    }

    public Object InvokeBound([NotNull] object[] arguments)
    {
        return invoker.Invoke(target, arguments);
    }
}
