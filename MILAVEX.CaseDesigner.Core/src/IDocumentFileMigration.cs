using System;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes an object that migrates a certain document format version
/// </summary>
internal interface IDocumentFileMigration
{
    /// <summary>
    /// Gets the latest stable release version
    /// </summary>
    Version LatestStableReleaseVersion { get; }

    /// <summary>
    /// Executes the migration on a file in memory
    /// </summary>
    /// <param name="file">The document file to process</param>
    void RunMigration(CaseDesignerFile file);
}
