namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// The picture shown for an address that has no avatar.
/// </summary>
public enum GravatarDefaults
{
    None,
    NotFound,
    Mp,
    IdentIcon,
    MonsterId,
    Wavatar,
    RoboHash,
    Blank,
    Custom
}
