/*
 * Checks that ZipWriter and ZipReader round-trip records through a zip file, both with and without
 * entry encryption. Each test writes to its own temporary folder. It then opens the raw entry text
 * with System.IO.Compression to see what was stored. Finally it reads the records back through the
 * reader's file, entry-list and stream paths.
 */
using System.IO.Compression;
using MILAVEX.CaseDesigner.Common.FileIO;

namespace MILAVEX.CaseDesigner.Tests.Common;

public class ZipFileFormatTests
{
    public record Part(string Name, int Count, double Width, DateTime Saved);
    public record Sheet(string Title, List<string> Lines);

    /// <summary>
    /// Each call creates a new temporary subdirectory, so no two tests share an archive.
    /// </summary>
    private static string NewZipPath() => Path.Combine(Directory.CreateTempSubdirectory().FullName, "doc.zip");

    private static string RawEntry(string zip, string name)
    {
        using var archive = ZipFile.OpenRead(zip);
        using var reader = new StreamReader(archive.GetEntry(name)!.Open());
        return reader.ReadToEnd();
    }

    [Fact]
    public async Task EncryptedEntriesAreReadBackEqual()
    {
        var zip = NewZipPath();
        var part = new Part("Panel \"A\", left", 3, 12.5, new DateTime(2024, 5, 6, 7, 8, 9));
        var sheet = new Sheet("Cut list", ["one", "two: 2"]);

        ZipWriter.Create().WithEncryption().AddEntry(part, "part").AddEntry(sheet, "sheet").WriteToFile(zip);

        // With encryption, the stored text holds neither the part's name nor a JSON brace, so the
        // entries are not kept as plain JSON.
        Assert.DoesNotContain("Panel", RawEntry(zip, "part"));
        Assert.DoesNotContain("{", RawEntry(zip, "sheet"));

        // Entries come back in the order of the name-type pairs given, so index 0 is the part and
        // index 1 is the sheet.
        var entries = await ZipReader.Create().WithEntries(("part", typeof(Part)), ("sheet", typeof(Sheet))).ExtractEntriesFrom(zip);
        Assert.Equal(part, entries[0]);
        // Lines are compared on their own because record equality compares the List by reference,
        // not by its items.
        Assert.Equal(sheet.Lines, ((Sheet)entries[1]).Lines);

        await using var stream = File.OpenRead(zip);
        Assert.Equal(part, await ZipReader.Create().ExtractEntryFromStream<Part>("part", stream));
    }

    [Fact]
    public async Task PlainJsonEntryIsReadWithoutDecryption()
    {
        var zip = NewZipPath();
        var part = new Part("Plain", 1, 2, new DateTime(2023, 1, 2));

        ZipWriter.Create().AddEntry(part, "part").WriteToFile(zip);

        Assert.StartsWith("{", RawEntry(zip, "part"));
        Assert.Equal(part, await ZipReader.Create().ExtractEntryFromFile<Part>("part", zip));
    }
}
