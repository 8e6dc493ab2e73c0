/*
 * Computes folder paths and a registry key path once, on first use of the class, by joining one
 * vendor folder name and one product name onto well-known system folders.
 */
using System;
using System.IO;

namespace MILAVEX.CaseDesigner.UpdateRunner;

public static class PathConstants
{
    private const string MilavexTelbetec = nameof(MilavexTelbetec);
    private const string CaseDesigner = "CaseDesigner";

    public static string UserDataPath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        MilavexTelbetec,
        CaseDesigner);

    public static string SharedUserDataPath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        MilavexTelbetec,
        CaseDesigner);

    public static string UserDocumentPath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        CaseDesigner);
    
    /// <summary>
    /// Initialization throws if the process path is null or has no directory, so the first access
    /// to any member of the class fails.
    /// </summary>
    public static string LocalApplicationFolderPath { get; } = 
        Path.GetDirectoryName(Environment.ProcessPath) 
        ?? throw new InvalidOperationException("Could not obtain the location of the current application");

    public static string ApplicationRegistryKey { get; } = $@"SOFTWARE\{MilavexTelbetec}\{CaseDesigner}";

    /// <summary>
    /// The only settable member.
    /// </summary>
    public static string ApplicationDirectory { get; set; } = AppContext.BaseDirectory;
}
