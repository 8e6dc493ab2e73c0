/*
 * Gives the current unit system from the GeneralSettings resolved through the container, falling
 * back to DefaultUnitSystem when none is found.
 */
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.Units;

public static class UnitSystemProvider
{
    public static UnitSystem DefaultUnitSystem { get; set; }
    public static UnitSystem FromDiContainer
    {
        get
        {
            // Resolved on every read, so callers see the current setting value.
            var settings = ContainerLocator.Container.Resolve<IEnumerable<ISettings>>();
            var unitSystemSetting = settings?.GetByTypeOrDefault<GeneralSettings>()?.UnitSystem;
            return unitSystemSetting ?? DefaultUnitSystem;
        }
    }
}
