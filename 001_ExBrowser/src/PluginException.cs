/*
 * Exception that carries only a message, with no inner exception or extra data.
 */
using System;

internal sealed class PluginException : Exception
{
    public PluginException(string message) : base(message)
    {
    }
}
