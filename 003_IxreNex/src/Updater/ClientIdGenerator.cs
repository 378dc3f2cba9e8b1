using System;
using System.Security.Cryptography;
using System.Text;

namespace Updater
{
    /// <summary>
    /// Makes the id PluginUpdater sends to the licence server for this computer: a hash of the
    /// machine's and the user's names and the system's version, the same on every run.
    /// </summary>
    internal class ClientIdGenerator
    {
        public string Generate()
        {
            string machine = string.Join("|", Environment.MachineName, Environment.UserName, Environment.OSVersion.VersionString, Environment.ProcessorCount);
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(machine))).Replace("-", "").Substring(0, 32);
        }
    }
}
