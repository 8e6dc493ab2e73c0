/*
 * Adds a version gate and per-customer data to the local app data refresh. Every public operation
 * first calls PerformVersionCheck, and a false result stops it before any local data is touched.
 * UpdateLocalAppData runs the base update only when that check passes. UpdateLocalUserData also
 * authorizes with the customer license, then downloads user prices and stores them, after syncing
 * the licensed currency into the price settings. ClearLocalUserData deletes stored user prices and
 * then translations; its failures are logged and rethrown, while failures in UpdateLocalUserData
 * are logged and turned into false.
 */
using System.Diagnostics;
using AutoMapper;
using MILAVEX.CaseDesigner.Api.Contracts;
using MILAVEX.CaseDesigner.Api.Contracts.Response;
using MILAVEX.CaseDesigner.Core.ApiClient;
using MILAVEX.CaseDesigner.Core.AppUpdater;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Data.Context;
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Core.DataUpdate
{
    internal class AllAppDataUpdateService : LocalAppDataUpdateService, IAllAppDataUpdateService
    {
        private readonly IPriceDataService _userPriceDataService;
        private readonly ITranslationDataService _userTranslationDataService;
        private readonly DataUpdateConfiguration _config;
        private readonly ISettingsManager _settingsManager;
        /// <summary>
        /// Changed in place by AddOrUpdateUserPricesAsync when the server reports a different
        /// currency, after which SaveSettings is called.
        /// </summary>
        private readonly PriceCalculationSettings _priceCalculationSettings;

        public AllAppDataUpdateService(
            IApiClient apiClient,
            IMapper mapper,
            ILogger logger,
            IPriceDataService userPriceDataService,
            ITranslationDataService translationDataService,
            CaseDesignerModel caseDesignerDbContext,
            DataUpdateConfiguration config,
            List<ISettings> settings,
            ISettingsManager settingsManager
        ) : base(apiClient, caseDesignerDbContext, mapper, logger)
        {
            _userPriceDataService = userPriceDataService;
            _userTranslationDataService = translationDataService;
            _config = config;
            _settingsManager = settingsManager;
            _priceCalculationSettings = settings.GetByTypeOrDefault<PriceCalculationSettings>();
        }

        /// <summary>
        /// When the version check fails, false is returned and the base update never runs;
        /// otherwise the base result is returned unchanged.
        /// </summary>
        public override async Task<bool> UpdateLocalAppData(Action<string> loadStatusMessageCallback = null)
        {
            var result = await PerformVersionCheck();
            if (result)
            {
                result = await base.UpdateLocalAppData(loadStatusMessageCallback);
            }

            return result;
        }

        public async Task<bool> UpdateLocalUserData(Action<string> loadStatusMessageCallback = null)
        {
            try
            {
                // The version check runs before license authorization, so an outdated app returns
                // false without calling any customer-specific endpoint.
                var result = await PerformVersionCheck();
                if (!result) return false;

                // Ensure authorized by license and API
                await ApiClient.EnsureAuthorizedWithCustomerLicense();

                // Perform user-specific updates
                LocalAppDataUpdateService.LogAndCallback("Updating parts prices...", loadStatusMessageCallback);
                // The boolean from the price update is not inspected, so this method reports true
                // whenever no exception is thrown.
                await AddOrUpdateUserPricesAsync();

                _logger.Log("UpdateLocalUserData completed successfully.");
                return true;
                
            }
            catch (Exception ex)
            {
                // Any exception, including a failed license authorization, is logged and reported
                // as false rather than propagated.
                _logger.Log($"Error in UpdateLocalUserData with error {ex}");
                return false;
            }
        }

        public async Task ClearLocalUserData()
        {
            try
            {
                var result = await PerformVersionCheck();
                // A failed version check makes clearing a silent no-op: nothing is removed and
                // nothing is logged here.
                if (!result) return;

                // Remove user-specific data
                await RemoveUserPricesAsync();
                // Runs after price removal, so if removing prices throws, translations stay in
                // place.
                await RemoveUserTranslationsAsync();

                _logger.Log("ClearLocalUserData completed successfully.");
            }
            catch (Exception ex)
            {
                _logger.Log($"Error in ClearLocalUserData with error {ex}");
                // Rethrowing keeps the original stack trace, so callers must handle clearing
                // failures themselves.
                throw;
            }
        }


        #region Entity counts, price updates, and translation updates

        private async Task<bool> AddOrUpdateUserPricesAsync()
        {
            var result = await ApiClient.GetUserPrices();

            // A null response or an unusable price list counts as success and leaves stored prices
            // and the saved currency untouched.
            if (result is null || result.Prices.IsNotUsable())
            {
                return true;
            }
            
            // Check currency
            if (_priceCalculationSettings.LicensedCustomerCurrency != result.Currency)
            {
                // For example, a stored currency of EUR and a response in CHF sets CHF and saves
                // settings once; a matching currency skips the save.
                _priceCalculationSettings.LicensedCustomerCurrency = result.Currency;
                _settingsManager.SaveSettings();
            }
            
            _logger.Log("Updating User Prices for Customer Id " + result.CustomerId);
            
            // The price data service's result becomes this method's result.
            return await _userPriceDataService.UpdatePrices(result);
        }

        private async Task RemoveUserPricesAsync()
        {
            await _userPriceDataService.RemoveAll();
        }

        private async Task<bool> AddOrUpdateUserTranslationsAsync()
        {
            var result = await ApiClient.GetUserTranslations(0);

            if (result is null)
            {
                return true;
            }

            // Settings are saved only when the translation update reports success; a failed update
            // returns false without saving.
            if (await _userTranslationDataService.UpdateTranslations(result))
            {
                _settingsManager.SaveSettings();
                return true;
            }
            
            return false;
        }

        private async Task RemoveUserTranslationsAsync()
        {
            await _userTranslationDataService.RemoveAll();
        }

        #endregion

        /// <summary>
        /// Gates all updates: returns true at once under an attached debugger, otherwise it
        /// authorizes with the API key and asks whether the current version is up to date for the
        /// configured branch.
        /// </summary>
        private async Task<bool> PerformVersionCheck()
        {
            // Ignore version check if debugger is attached (it's a development environment)
            if (Debugger.IsAttached) return true;

            // Ensure that the client has a valid API authorization token
            await ApiClient.EnsureAuthorizedWithApiKey();

            // Check if App Version is up to date
            if (await ApiClient.AppVersionUpToDate(_config.AppBranch, ApplicationConstants.CurrentVersion))
            {
                return true;
            }

            _logger.Log($"ApiVersion not in Sync with app version {ApplicationConstants.CurrentVersion}. " +
                        "Local data updates will not take place until the application is updated to the latest version.");
            // While this returns false, every update and clear operation in this class stays
            // blocked until the application is updated.
            return false;
        }
    }
}
