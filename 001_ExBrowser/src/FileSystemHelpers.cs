using System;
using System.IO;

internal static class FileSystemHelpers
{
    public static void CopyDirectory(string source, string destination)
    {
        // A trailing separator is appended so that name concatenation below forms a child path. An
        // empty destination throws here.
        if (destination[destination.Length - 1] != Path.DirectorySeparatorChar)
            destination += Path.DirectorySeparatorChar;
        if (!Directory.Exists(destination))
            Directory.CreateDirectory(destination);
        string[] entries = Directory.GetFileSystemEntries(source);
        // Each entry is copied on its own, and one that fails is skipped without stopping the
        // rest. Existing files are overwritten.
        foreach (string entry in entries)
        {
            try
            {
                if (Directory.Exists(entry))
                {
                    CopyDirectory(entry, destination + Path.GetFileName(entry));
                }
                else
                {
                    File.Copy(entry, destination + Path.GetFileName(entry), true);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public static void CopyFiles(string sourceDirectory, string destinationDirectory, string searchPattern)
    {
        // Only the top level is copied, not subdirectories, and existing files are overwritten.
        string[] files = Directory.GetFiles(sourceDirectory, searchPattern);
        foreach (string file in files)
        {
            FileInfo info = new FileInfo(file);
            info.CopyTo((destinationDirectory + "\\") + (file.Replace(sourceDirectory, string.Empty)), true);
        }
    }
};
