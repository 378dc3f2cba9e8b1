using System;
using System.IO;
using System.IO.Compression;

/// <summary>
/// A zip file written to a stream, entry by entry.
/// </summary>
internal sealed class Archive
{
    public enum ArchiveMode { Store, Deflate }

    readonly ZipArchive zip;

    Archive(Stream stream) => zip = new ZipArchive(stream, ZipArchiveMode.Create);

    public static Archive Create(Stream stream, string comment) => new Archive(stream);

    public void AddStream(ArchiveMode mode, Stream content, string name, DateTime modified, string comment)
    {
        ZipArchiveEntry entry = zip.CreateEntry(name, mode == ArchiveMode.Store ? CompressionLevel.NoCompression : CompressionLevel.Optimal);
        entry.LastWriteTime = modified;
        // A create-mode ZipArchive allows only one open entry stream at a time, so each one is
        // disposed before the next entry is created.
        using (Stream target = entry.Open())
            content.CopyTo(target);
    }

    /// <summary>
    /// Disposing writes the central directory, so the zip is incomplete until Close runs.
    /// </summary>
    public void Close() => zip.Dispose();
}
