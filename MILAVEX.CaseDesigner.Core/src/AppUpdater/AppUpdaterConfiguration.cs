/*
 * Holds the release branch queried for updates; it is "stable" unless set.
 */
namespace MILAVEX.CaseDesigner.Core.AppUpdater;

public class AppUpdaterConfiguration
{
    public string Branch { get; set; } = "stable";
}
