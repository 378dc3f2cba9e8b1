/*
 * Exposes one fixed hash text; the getter returns the same literal.
 */
using System;
using System.Security.Cryptography;

namespace LocalDictionary
{
    public class PluginInfo
    {
        public static string HashCode
        {
            get { return "8b0132823c872e0b15daa2d7cc29a45c165ba23c"; }
        }
    }
}
