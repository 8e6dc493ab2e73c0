namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Tells an open notification from a save notification.
/// </summary>
public enum FileAction
{
    Open,
    Save
}
