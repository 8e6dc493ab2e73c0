/*
 * Holds the two stores that SettingsManager loads and saves, one for company values and one for
 * user values.
 */
namespace MILAVEX.CaseDesigner.Core.Settings;

internal class StoreOptions : IStoreOptions
{
    public ISettingStore CompanyStore { get; set; }
    public ISettingStore UserStore { get; set; }
}
