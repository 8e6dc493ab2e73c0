/*
 * Reads JSON entries back out of zip archives: one typed entry by name, a list registered with
 * WithEntries returned as an object array, or raw entries copied to disk after WithFileEntry. Each
 * entry is found by file name, read fully into a string, decrypted with
 * EncryptionHelper.DecryptString when it lacks JSON punctuation, and deserialized with Newtonsoft
 * using any WithJsonSettings settings. The With methods only accumulate instance state, so
 * configure before extracting; read or deserialize failures surface as FileLoadException.
 */
using System.IO.Compression;

using Newtonsoft.Json;

using MILAVEX.CaseDesigner.Common.Encryption;

namespace MILAVEX.CaseDesigner.Common.FileIO;

/// <summary>
///   Provides a fluent interface for reading entries in a Zip file.
/// </summary>
public class ZipReader
{
    private JsonSerializerSettings? _settings;

    /// <summary>
    /// Name and target type pairs from WithEntries; their order fixes the order of the array that
    /// ExtractEntriesFrom returns.
    /// </summary>
    private readonly List<(string entryName, Type entryType)> _entries = new();
    private readonly List<(string entryName, string entryFilePath)> _fileEntries = new();

    private ZipReader() { }

    public static ZipReader Create() => new();

    public ZipReader WithFileEntry(string entryName, string entryFilePath)
    {
        _fileEntries.Add((entryName, entryFilePath));
        return this;
    }

    /// <summary>
    /// Throws InvalidOperationException unless WithFileEntry was called first; the archive is
    /// closed when copying ends.
    /// </summary>
    public void ExtractFileEntriesFrom(string fileName)
    {
        using var archive = OpenArchive(fileName);
        ExtractFileEntries(archive);
    }

    public ZipReader WithJsonSettings(JsonSerializerSettings settings)
    {
        _settings = settings;
        return this;
    }

    public async Task<TEntry> ExtractEntryFromFile<TEntry>(string entryName, string fileName) where TEntry : class
    {
        using var archive = OpenArchive(fileName);
        return await ExtractFromArchiveAsync<TEntry>(archive, entryName);
    }

    /// <summary>
    /// The archive is created without leaveOpen, so disposing it also disposes the caller's stream.
    /// </summary>
    public async Task<TEntry> ExtractEntryFromStream<TEntry>(string entryName, Stream stream) where TEntry : class
    {
        using var archive = OpenArchive(stream);
        return await ExtractFromArchiveAsync<TEntry>(archive, entryName);
    }

    public ZipReader WithEntries(params (string Name, Type Type)[] entries)
    {
        _entries.AddRange(entries);
        return this;
    }

    private void ExtractFileEntries(ZipArchive archive)
    {
        if (_fileEntries.Count == 0)
        {
            throw new InvalidOperationException("No file entries to extract. Please use the WithFileEntry method to specify file entries to extract.");
        }

        foreach (var (entryName, filePath) in _fileEntries)
        {
            // ZipArchiveEntry.Name is the last path segment, so docs/root and root both match root
            // and the first in archive order wins; unmatched names are skipped silently.
            var entry = archive.Entries.FirstOrDefault(x => x.Name == entryName);
            if (entry is null)
            {
                continue;
            }
            // An existing file at the target path is overwritten.
            entry.ExtractToFile(filePath, true);
        }
    }
    public async Task<object[]> ExtractEntriesFrom(string fileName)
    {
        using var archive = OpenArchive(fileName);
        return await this.ExtractEntriesAsync(archive);
    }

    public async Task<object[]> ExtractEntriesFrom(Stream stream)
    {
        using var archive = OpenArchive(stream);
        return await this.ExtractEntriesAsync(archive);
    }

    private async Task<object[]> ExtractEntriesAsync(ZipArchive archive)
    {
        if (_entries.Count == 0)
        {
            throw new InvalidOperationException("No entries to extract. Please use the WithEntries method to specify entries to extract.");
        }

        // Task.WhenAll keeps input order, so result[i] belongs to the i-th registered entry, as
        // the demo's x[0] and x[1] casts rely on.
        return await Task.WhenAll(_entries.Select(x => ExtractFromArchiveAsync(archive, x.entryName, x.entryType)).ToArray());
    }

    private async Task<object> ExtractFromArchiveAsync(ZipArchive archive, string entryName, Type entryType)
    {
        try
        {
            var content = await GetEntryContent(archive, entryName);

            // Content that deserializes to null, such as the text null, is treated as a failure
            // and wrapped like any other.
            var entry = JsonConvert.DeserializeObject(content, entryType, _settings) ?? throw new Exception("Failed to deserialize entry content.");
            return entry;
        }
        catch (Exception e)
        {
            // A missing entry's FileNotFoundException is also wrapped here and stays available as
            // the inner exception.
            throw new FileLoadException("Failed to extract entry from archive.", e);
        }
    }

    private async Task<TEntry> ExtractFromArchiveAsync<TEntry>(ZipArchive archive, string entryName)
        where TEntry : class
    {
        try
        {
            var content = await GetEntryContent(archive, entryName);

            var entry = JsonConvert.DeserializeObject<TEntry>(content, _settings) ?? throw new Exception("Failed to deserialize entry content.");
            return entry;
        }
        catch (Exception e)
        {
            throw new FileLoadException("Failed to extract entry from archive.", e);
        }
    }

    private static ZipArchive OpenArchive(string fileName) => ZipFile.OpenRead(fileName);
    private static ZipArchive OpenArchive(Stream stream) => new(stream, ZipArchiveMode.Read);

    private static async Task<string> GetEntryContent(ZipArchive archive, string entryName)
    {
        var entry = archive.Entries.FirstOrDefault(x => x.Name == entryName) ?? throw new FileNotFoundException("Entry not found.", entryName);

        await using var zipStream = entry.Open();
        using var memoryStream = new MemoryStream();

        zipStream.CopyTo(memoryStream);

        memoryStream.Position = 0; // Reset memory stream position to beginning for reading

        // Read the content from memory stream
        using var reader = new StreamReader(memoryStream);
        var entryContent = await reader.ReadToEndAsync();

        // Base64 text holds only letters, digits, '+', '/' and '=', so encrypted entries lack all
        // four checked characters, while JSON objects and arrays always contain '{' or '['.
        if (!IsUnEncodedJsonString(entryContent))
        {
            // DecryptString returns text it cannot Base64-decode unchanged and null only for null
            // or whitespace input, so an empty or blank entry is what triggers this exception.
            entryContent = EncryptionHelper.DecryptString(entryContent) ?? throw new Exception("Could not decrypt entry content.");
        }

        return entryContent;
    }

    /// <summary>
    /// A JSON string such as "hi" with its quotes has none of the four characters, goes to
    /// DecryptString, fails Base64 decoding on the quote and comes back unchanged.
    /// </summary>
    [Obsolete("7-4-2025: This check is now performed by the Decryptor, and can eventually be removed")]
    private static bool IsUnEncodedJsonString(string entryContent) => entryContent.Contains('{') || entryContent.Contains('[') || entryContent.Contains(':') || entryContent.Contains(',');
}

public record Entry(string Name);

public record AnotherEntry(string Name);

/// <summary>
///   A simple demonstration of reading a single entry from a Zip file.
/// </summary>
public static class ZipReadWriteDemo
{
    /// <summary>
    /// Writes an encrypted two-entry archive and reads it back; any exception is printed to the
    /// console rather than propagated.
    /// </summary>
    public static async Task TestMethod()
    {
        try
        {
            ZipWriter.Create().WithEncryption().AddEntry(_rootEntry, "root")
                .AddEntry(_otherEntry, "other")
                .WriteToFile("test.zip");


            var memoryStream = new MemoryStream();

            _rootEntry = await ZipReader.Create().WithJsonSettings(new()).ExtractEntryFromStream<Entry>("rppt", memoryStream);

            var x = await ZipReader.Create()
                .WithJsonSettings(new())
                .WithEntries(("root", typeof(Entry)), ("other", typeof(AnotherEntry)))
                .ExtractEntriesFrom("Test.zip");

            _rootEntry = (x[0] as Entry) ?? throw new ArgumentNullException();
            _otherEntry = (x[1] as AnotherEntry) ?? throw new ArgumentNullException();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }
    }

    private static Entry _rootEntry = new("root");
    private static AnotherEntry _otherEntry = new("other");
}
