using System.Globalization;
using System.Threading;
using MILAVEX.CaseDesigner.Common;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core;

public class AppInitializer
{
    /// <summary>
    /// The user price calculation type setting.
    /// </summary>
    private static PriceCalculationSettings PriceCalculationSettings => SettingsSetup.GetByTypeOrDefault<PriceCalculationSettings>(ContainerLocator.Container.Resolve<IEnumerable<ISettings>>());

    /// <summary>
    /// Folders are created before the currency is set; the container argument is only checked for
    /// null.
    /// </summary>
    public static void Run(IContainerProvider container = null)
    {

        container ??= ContainerLocator.Container;
        ArgumentNullException.ThrowIfNull(container);
        
        EnsureUserFolderPathExists();
        SetApplicationCurrency();
    }

    /// <summary>
    /// Sets the currency to use in the application.
    /// </summary>
    public static void SetApplicationCurrency()
    {
        SetCurrencySymbol();
    }

    /// <summary>
    /// Sets the currency symbol to use in the application.
    /// </summary>
    private static void SetCurrencySymbol()
    {
        // Get user setting, or use Licensed Customer, or system default
        string? userCurrencySymbol = PriceCalculationSettings.UserCurrency;
        string? licensedCurrencySymbol = PriceCalculationSettings.LicensedCustomerCurrency;

        // Order of choice: a usable user setting, then the licensed customer's currency, then the
        // current culture's symbol.
        string currencySymbol = CommonExtensions.IsUsable(userCurrencySymbol)
            ? userCurrencySymbol!
            : licensedCurrencySymbol ?? CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol; // Use System Default

        // A new culture and a cloned NumberFormat are used because the current culture's format
        // may be read-only.
        var cultureInfo = new CultureInfo(CultureInfo.CurrentCulture.Name);
        var numberFormatInfo = (NumberFormatInfo)cultureInfo.NumberFormat.Clone();
        numberFormatInfo.CurrencySymbol = currencySymbol;
        // Copied to UnitSets so code that reads it there matches the thread culture.
        UnitSets.CurrencySymbol = currencySymbol;
        cultureInfo.NumberFormat = numberFormatInfo;
        // Only the calling thread's culture changes; other threads keep theirs.
        Thread.CurrentThread.CurrentCulture = cultureInfo;
        Thread.CurrentThread.CurrentUICulture = cultureInfo;
    }

    /// <summary>
    /// Ensure that directories exist where the app writes to in the user profile folder.
    /// </summary>
    private static void EnsureUserFolderPathExists()
    {
        PathHelper.EnsureDirectoryExists(PathConstants.UserDocumentPath);
        PathHelper.EnsureDirectoryExists(PathConstants.DefaultDxfExportFolderPath);
        PathHelper.EnsureDirectoryExists(PathConstants.DefaultStepExportFolderPath);
        PathHelper.EnsureDirectoryExists(PathConstants.DefaultSnapshotsFolderPath);
    }
}
