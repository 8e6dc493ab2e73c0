using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a service used to load and save documents
/// </summary>
internal interface IDocumentLoader
{
    /// <summary>
    /// This event is triggered after we have finished opening or saving the file.
    /// </summary>
    event EventHandler<FileActionEventArgs>? OnFileOpenSaved;

    /// <summary>
    /// Writes the document to a file
    /// </summary>
    /// <param name="document">The document to write</param>
    /// <param name="fileName">The path to the file</param>
    void WriteFile(IDocument document, string fileName, List<BinaryContent> userBinaries, IEnumerable<ISettings> settings);

    /// <summary>
    /// Reads the file contents only, without trying to construct the document
    /// </summary>
    /// <param name="fileName">The path to the file</param>
    /// <returns>The file contents</returns>
    Task<CaseDesignerFile?> ReadFileAsync(string fileName);

    /// <summary>
    /// Reads the file meta-data without the actual contents
    /// </summary>
    /// <param name="fileName">The path to the file</param>
    /// <returns>The file info</returns>
    Task<CaseDesignerFileInfo?> ReadFileInfoAsync(string fileName);
}
