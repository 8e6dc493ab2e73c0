/*
 * The working client-side ILicensingService. It wraps a LicenseManager it creates itself, runs
 * activation on a thread-pool task, validates at startup, and publishes each outcome through
 * LicensingActionResultChanged. Every event passes through RaiseLicenseEvent, which makes the
 * event's license the current License. For a license that is not server-validated, it also fills
 * in the customer from the settings' initializer. Activate and Validate both log the QLM license
 * details in a finally block.
 */
using MILAVEX.CaseDesigner.Common.Internal;
using System;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Common.Licensing
{
    internal class LicensingService : ILicensingService
    {
        private readonly LicenseManager _licenseManager;
        private readonly LicenseServerSettings _settings;
        private readonly IInternalLogger _logger;

        public License License { get; private set; } = License.Empty;

        public LicensingService(LicenseServerSettings settings, IInternalLogger logger)
        {
            _settings = settings;
            _logger = logger;
            _licenseManager = new LicenseManager(_logger, settings, null);
        }

        public async Task<bool> IsOnline()
        {
            return !await _licenseManager.IsOfflineAsync();
        }

        public event EventHandler<LicenseActionEventArgs> LicensingActionResultChanged;

        public bool Revoke()
        {
            bool revoked = _licenseManager.RevokeLocalLicense();
            if (revoked)
            {
                // The event is raised only when the local license was actually removed, and it
                // switches License to License.Empty through RaiseLicenseEvent.
                RaiseLicenseEvent(LicenseActionEventArgs.ActivationRevoked(License.Empty));
            }
            return revoked;
        }

        public async Task<bool> Activate(string activationKey)
        {
            ValidationResult result = default;
            try
            {
                RaiseLicenseEvent(LicenseActionEventArgs.ActivationStarted(License));
                // Task.Run moves the synchronous LicenseManager.Activate call off the caller's
                // thread.
                result = await Task.Run(() => _licenseManager.Activate(activationKey));
                RaiseLicenseEvent(
                    result.Success
                    ? LicenseActionEventArgs.ActivationSucceeded(result.License)
                    : LicenseActionEventArgs.ActivationFailed(result.License, result.Message)
                );
            }
            finally
            {
                LogQlmLicenseDetails();
                // If an exception prevents result from being assigned, result stays null. In that
                // case the fallback text is logged at Error level, because "result?.Success ??
                // false" evaluates before the conditional operator.
                _logger.Log(result?.Message ?? $"Unexpected activation revoked", result?.Success ?? false ? LogLevel.Information : LogLevel.Error);
            }
            // This returns true whenever no exception escapes; whether activation succeeded is
            // reported only through the raised event.
            return true;
        }

        public void Validate()
        {
            try
            {
                _logger.LogInfo($"License validation started");
                ValidationResult validationResult = _licenseManager.ValidateOnStartup();
                RaiseLicenseEvent(
                    validationResult.Success
                    ? LicenseActionEventArgs.ValidationSucceeded(validationResult.License)
                    : LicenseActionEventArgs.ValidationFailed(validationResult.License, validationResult.Message)
                );
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed here, so a failing startup validation raises
                // no event at all.
                _logger.Log(ex);
            }
            finally
            {
                LogQlmLicenseDetails();
            }
        }

        public bool FeatureEnabled(LicenseFeature feature)
        {
            return _licenseManager.IsFeatureEnabled(feature);
        }

        private void LogQlmLicenseDetails()
        {
            _licenseManager.LogQlmLicenseDetails();
        }

        private void RaiseLicenseEvent(LicenseActionEventArgs args)
        {
            License = args.License;
            if (License is null)
            {
                // In Activate this exception propagates after the finally block logs; in Validate
                // it is caught and logged.
                throw new Exception("Args Must contain a valid license property value");
            }
            // A null IsValidatedOnServer also counts as not validated. Revocation is excluded so
            // its empty license is not given a customer.
            if (License.IsValidatedOnServer != true && args.ValidationChangedReason != LicenseActionType.ActivationRevoked)
            {
                LicensedCustomer customer = _settings.CustomerDataInitializer?.Invoke() ?? new LicensedCustomer();
                License = License with
                {
                    Customer = customer
                };
                // The enriched license is written back into args so that handlers see the same
                // license that is now stored in License.
                args.UpdateLicense(License);
            }
            _logger.LogInfo($"Raising LicenseActionEvent. Reason: {args.ValidationChangedReason}, License: {License}");
            LicensingActionResultChanged?.Invoke(this, args);
        }
    }
}
