/*
 * Saves and opens case files as encrypted zip archives with two JSON entries: the whole case under
 * "root" and its metadata alone under "metaData". Opening reads both, rebinds the case to the path
 * it came from, runs every registered migration in version order, then raises OnFileOpenSaved.
 * Saving raises the event after the archive is written. Read and write failures are logged with
 * the file name and rethrown.
 */
using System.Collections.Generic;
using System.IO;
using MILAVEX.CaseDesigner.Common;
using MILAVEX.CaseDesigner.Common.FileIO;
using MILAVEX.CaseDesigner.Models;
using Prism.Logging;
using MILAVEX.CaseDesigner.Core.Settings;

namespace MILAVEX.CaseDesigner.Core;

internal sealed class DocumentFileLoader : IDocumentLoader
{
    public event EventHandler<FileActionEventArgs>? OnFileOpenSaved;
    private ILogger _logger;
    private IEnumerable<IDocumentFileMigration> _documentFileMigrations;
    const string ZipRootEntryName = "root";
    const string ZipFileMetaDataEntryName = "metaData";
    public DocumentFileLoader(ILogger logger, IEnumerable<IDocumentFileMigration> documentFileMigrations)
    {
        _logger = logger;
        _documentFileMigrations = documentFileMigrations;
    }

    public void WriteFile(IDocument document, string fileName, List<BinaryContent> userBinaries, IEnumerable<ISettings> settings)
    {
        EnsureValidFilePath(fileName);

        try
        {
            var activeFile = new CaseDesignerFile(document, fileName, userBinaries, settings);
            
            var writer = ZipWriter.Create()
                .WithEncryption()
                .AddEntry(activeFile, ZipRootEntryName)
                .AddEntry(activeFile.FileInfo, ZipFileMetaDataEntryName);

            writer.WriteToFile(fileName);
            
            RaiseOnFileSave(fileName, activeFile.FileInfo.Thumbnail, activeFile.FileInfo.Version);
        }
        catch (Exception ex)
        {
            _logger.Log(ex, new (string, string)[] {
            (nameof(fileName), fileName),
            });
            // A bare throw keeps the original stack trace after logging.
            throw;
        }
    }

    public async Task<CaseDesignerFile> ReadFileAsync(string fileName)
    {
        EnsureValidFilePath(fileName);

        try
        {
            var reader = ZipReader.Create()
                .WithJsonSettings(JsonSerializationExtensions.GetProjectSerializationSettings())
                .WithEntries((ZipRootEntryName, typeof(CaseDesignerFile)),
                    (ZipFileMetaDataEntryName, typeof(CaseDesignerFileInfo)));

            var deserializedFile = await reader.ExtractEntriesFrom(fileName);

            // The casts match the entries listed in WithEntries: the case first, its metadata
            // second.
            var loadedFile = deserializedFile[0] as CaseDesignerFile;
            var metaData = deserializedFile[1] as CaseDesignerFileInfo;

            // Rebuilding takes FilePath from the name actually opened, and version and thumbnail
            // from the loaded document, rather than the values saved in the root entry.
            var file = new CaseDesignerFile(loadedFile!.Document, fileName, loadedFile.UserBinaries, loadedFile.Settings);

            // Migrations change the document before it is returned to the caller.
            RunFileMigrations(file);

            // The event reports the thumbnail and version stored in the metadata entry, not the
            // rebuilt values.
            RaiseOnFileOpen(fileName, metaData!.Thumbnail, metaData.Version);
            
            return file;
        }
        catch (Exception ex)
        {
            _logger.Log(ex, new (string, string)[] {
                (nameof(fileName), fileName),
            });
            throw;
        }
    }

    public Task<CaseDesignerFileInfo?> ReadFileInfoAsync(string fileName)
    {
        EnsureValidFilePath(fileName);

        return ZipReader.Create()
            .WithJsonSettings(JsonSerializationExtensions.GetProjectSerializationSettings())
            .ExtractEntryFromFile<CaseDesignerFileInfo>(ZipFileMetaDataEntryName, fileName);
    }
    
    private void RaiseOnFileSave(string fileName, byte[] thumb, Version version) => OnFileOpenSaved?.Invoke(this, new FileActionEventArgs(fileName, thumb, FileAction.Save, version));
    private void RaiseOnFileOpen(string fileName, byte[] thumb, Version version) => OnFileOpenSaved?.Invoke(this, new FileActionEventArgs(fileName, thumb, FileAction.Open, version));
    
    private static void EnsureValidFilePath(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
            throw new ArgumentException("File path cannot be null or empty.", nameof(filePath));

        // A name with no directory part, such as "case.cdx", gives an empty directory and is
        // rejected, as is any path whose folder does not exist.
        if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            throw new DirectoryNotFoundException($"Specified directory `{filePath}` is invalid.");
    }

    private void RunFileMigrations(CaseDesignerFile file)
    {
        // Ascending version order runs older migrations first; each migration decides for itself
        // whether to change the file.
        var orderedMigrations = _documentFileMigrations.OrderBy(x => x.LatestStableReleaseVersion);
        foreach (var migration in orderedMigrations)
        {
            migration.RunMigration(file);
        }
    }
}
