using DevExpress.Mvvm.DataAnnotations;

namespace MILAVEX.CaseDesigner.Modules.SettingsScreen.Views;

/// <summary>
/// Provides the settings meta data used by
/// <see cref="SettingsScreenMainView"/>
/// </summary>
public class SharedSettingsMetaData
{
    /// <summary>
    /// Registers specific meta data for each setting
    /// </summary>
    /// <remarks>This additionally calls into <see cref="CustomSettingsMetaData"/> for each type's own meta data registration</remarks>
    internal static IMetadataLocator Apply()
    {
        // Scans CustomSettingsMetaData for its BuildMetadata overloads, one per settings type.
        return MetadataLocator.Create()
                              .AddMetadata<CustomSettingsMetaData>();
    }
}
