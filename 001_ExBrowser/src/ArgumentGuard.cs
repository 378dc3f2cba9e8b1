/*
 * Throws ArgumentNullException carrying the given parameter name when the value is null, and
 * otherwise returns without doing anything.
 */
using System;
namespace ExBrowser
{
    internal static class ArgumentGuard
    {
        public static void ThrowIfNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }
    }
}
