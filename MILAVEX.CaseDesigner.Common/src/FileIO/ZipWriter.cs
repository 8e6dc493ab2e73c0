/*
 * Serializes registered objects to JSON with Newtonsoft and writes each as its own entry in a new
 * zip archive, in registration order. WithEncryption makes each entry hold
 * EncryptionHelper.EncryptString's Base64 text instead of plain JSON, which ZipReader later
 * recognizes by its missing JSON punctuation. Nothing is written until WriteToFile or
 * WriteToStream.
 */
using System.IO.Compression;
using Newtonsoft.Json;

using MILAVEX.CaseDesigner.Common.Encryption;

namespace MILAVEX.CaseDesigner.Common.FileIO;

/// <summary>
///   Provides a fluent interface for writing entries to a Zip file.
/// </summary>
public class ZipWriter
{
    private bool _useEncryption;
    private readonly List<(object entry, string entryName, Type entryType)> _entries = [];

    private ZipWriter() { }

    public static ZipWriter Create() => new();

    public ZipWriter WithEncryption()
    {
        _useEncryption = true;
        return this;
    }

    public ZipWriter AddEntry<TEntry>(TEntry entry, string entryName)
        where TEntry : class
    {
        _entries.Add((entry, entryName, typeof(TEntry)));
        return this;
    }

    public void WriteToFile(string zipFileName)
    {
        if (string.IsNullOrWhiteSpace(zipFileName))
        {
            throw new ArgumentException("The filename must not be null or empty.", nameof(zipFileName));
        }

        // FileMode.Create truncates any existing file with this name.
        using var fileStream = File.Open(zipFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
        WriteToStream(fileStream);
    }

    public void WriteToStream(Stream stream)
    {
        // Disposing the archive writes the central directory and, without leaveOpen, also closes
        // the caller's stream.
        using var archive = new ZipArchive(stream, ZipArchiveMode.Create);

        foreach (var item in _entries)
        {
            var (entry, entryName, entryType) = item;
            Write(archive, entryName, entry, entryType);
        }
    }

    private void Write(ZipArchive archive, string entryName, object entry, Type entryType)
    {
        try
        {
            var entryContent = JsonConvert.SerializeObject(entry, entryType, null);

            if (_useEncryption)
            {
                entryContent = EncryptionHelper.EncryptString(entryContent);
            }

            // CreateEntry accepts a repeated name, giving two entries of which ZipReader reads
            // only the first.
            using var streamWriter = new StreamWriter(archive.CreateEntry(entryName).Open());
            streamWriter.Write(entryContent);
        }
        catch (Exception e)
        {
            throw new Exception("Failed to add entry to archive.", e);
        }
    }
}
