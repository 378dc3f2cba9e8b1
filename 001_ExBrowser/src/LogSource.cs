/*
 * Declares a static readonly WebClient field and a static readonly source-name string.
 */
using System.Net;

internal static class LogSource
{
    private static readonly WebClient Wc;

    internal static readonly string sourceName;
}
