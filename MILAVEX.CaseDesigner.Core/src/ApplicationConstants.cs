/*
 * Provides the application's version and display names; the version comes from the entry assembly,
 * or an empty Version when none is available.
 */
using System.Reflection;

namespace MILAVEX.CaseDesigner.Core;

public class ApplicationConstants
{
    public static Version CurrentVersion { get; } = Assembly.GetEntryAssembly()?.GetName().Version ?? new();
    public static string AppName { get; } = "Case Designer";
    public static string CurrentVersionString => ToThreeDigitVersionString(CurrentVersion);

    public static bool IsBetaVersion { get; } = true;
    public static string LongAppName => "Milavex Telbetec Case Designer" + (IsBetaVersion ? " (BETA)" : string.Empty);

    private static string ToThreeDigitVersionString(Version version) =>
        $"{version.Major}.{version.Minor}.{version.Build}";
}
