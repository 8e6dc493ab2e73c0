/*
 * Builds the folder and file paths the application reads and writes: per-user data under roaming
 * application data, shared data under common application data, and exports under the user's
 * Documents folder.
 */
namespace MILAVEX.CaseDesigner.Core;

public static class PathConstants
{
    private const string MilavexTelbetec = nameof(MilavexTelbetec);
    private const string CaseDesigner = nameof(CaseDesigner);
    public static string UserDataPath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), MilavexTelbetec, CaseDesigner);

    public static string SharedUserDataPath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), MilavexTelbetec, CaseDesigner);

    /// <summary>
    /// Unlike the two data folders, this has no MilavexTelbetec level, so for example the Step
    /// folder sits directly in CaseDesigner under Documents.
    /// </summary>
    public static string UserDocumentPath { get; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), CaseDesigner);

    public static string UserDbPath => Path.Combine(UserDataPath, "UserDb.db");
    public static string UserSettingsFilePath => Path.Combine(UserDataPath, "user.settings");
    public static string CompanySettingsFilePath => Path.Combine(SharedUserDataPath, "company.settings");
    public static string DefaultStepExportFolderPath => Path.Combine(UserDocumentPath, "Step");
    public static string DefaultSnapshotsFolderPath => Path.Combine(UserDocumentPath, "Snapshots");
    public static string DefaultDxfExportFolderPath => Path.Combine(UserDocumentPath, "Dxf");

    /// <summary>
    /// Evaluated in the static initializer, so if the process path yields no directory the
    /// exception surfaces as a TypeInitializationException on first use of any member.
    /// </summary>
    public static string LocalApplicationFolderPath { get; } =
        Path.GetDirectoryName(Environment.ProcessPath) ?? throw new InvalidOperationException("Could not obtain the location of the current application");
}
