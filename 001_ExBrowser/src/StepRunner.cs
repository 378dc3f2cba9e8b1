using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>
/// The clean-up steps that follow closing every browser: the throwaway proxy extensions that
/// StartDriver leaves in the temp folder, the threads' logs and HTTP cookies, and the memory of
/// the closed drivers.
/// </summary>
internal static class StepRunner
{
    public static void DeleteProxyExtensions()
    {
        foreach (string file in Directory.GetFiles(Path.GetTempPath(), "*.zip"))
        {
            if (!Regex.IsMatch(Path.GetFileNameWithoutExtension(file), "^[0-9a-f]{8}(-[0-9a-f]{4}){3}-[0-9a-f]{12}$"))
                continue;
            try
            {
                bool proxyExtension;
                using (ZipArchive zip = ZipFile.OpenRead(file))
                    proxyExtension = string.Join(",", zip.Entries.Select(entry => entry.FullName)) == "background.js,manifest.json";
                if (proxyExtension)
                    File.Delete(file);
            }
            catch (Exception) { }
        }
    }

    public static void ClearErrorLogs() => ErrorLogger.ClearAll();

    public static void ClearCookies() => CookieStore.Clear();

    public static void CollectGarbage() => GC.Collect();

    /// <summary>The optional last step: waits until the closed drivers are finalized.</summary>
    public static void WaitForFinalizers() => GC.WaitForPendingFinalizers();
}
