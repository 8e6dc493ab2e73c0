/*
 * An adapter that exposes LicenseManager's server-side operations through
 * ILicensingManagementService. Every method forwards to the single LicenseManager passed to the
 * constructor, with two exceptions. Validate combines a customer lookup with a license check.
 * CreateLicense reorders its arguments and appends the license comment from the settings.
 */
using MILAVEX.CaseDesigner.Common.Licensing;
using System;
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Common.Licensing
{
    internal class LicensingManagmentService : ILicensingManagementService
    {
        private readonly LicenseManager _licenseManager;
        private readonly LicenseServerSettings _settings;

        /// <summary>
        /// Both dependencies are stored exactly as given; only CreateLicense reads _settings, and
        /// it does so on each call.
        /// </summary>
        public LicensingManagmentService(LicenseManager licenseManager, LicenseServerSettings settings)
        {
            _licenseManager = licenseManager;
            _settings = settings;
        }

        public LicenseKeyResult UpgradeTrialLicenseToSubscription(string activationKey, DateTime expirationDate, string orderId, string subscriptionId)
        {
            return _licenseManager.UpgradeTrialToSubscriptionLicense(activationKey, expirationDate, orderId, subscriptionId);
        }

        public ValidateCredentialsResult Validate(string activationKey, string computerKey)
        {
            LicensedCustomer customer = _licenseManager.GetLicensedCustomer(activationKey);
            // Because of the short-circuit, IsValidLicenseInformation is only called when a
            // customer with an id was found. For an unknown key the customer is null, so the
            // result is (false, "").
            bool isValidLicense = customer?.Id is not null && _licenseManager.IsValidLicenseInformation(activationKey, computerKey);
            return new ValidateCredentialsResult(isValidLicense, customer?.Id ?? string.Empty);
        }

        public LicenseKeyResult GetLicense(string activationKey)
        {
            return _licenseManager.GetLicense(activationKey);
        }

        public LicenseKeyResult GetSubscriptionLicense(string subscriptionId)
        {
            return _licenseManager.GetSubscriptionLicenseInfo(subscriptionId);
        }

        public CustomerDataResult GetCustomerData(string emailAddress)
        {
            return _licenseManager.GetCustomerData(emailAddress);
        }

        public LicenseKeyResult CreateLicense(
            LicenseModelType licenseModel,
            DateTime? expirationDate,
            string orderId,
            string subscriptionId,
            string email,
            string name,
            string customerId,
            string company,
            string address1,
            string address2,
            string city,
            string state,
            string zip,
            string phone,
            string country,
            string userGroup            
        )
        {
            // LicenseManager expects the customer fields first, then orderId, subscriptionId,
            // model and expiration, which is a different order from this method's parameters. Most
            // of these are strings, so a swapped position still compiles; keep both signatures
            // aligned when editing. The comment stored with the license always comes from the
            // settings, not from the caller.
            return _licenseManager.CreateLicense(
                email,
                name,
                customerId,
                company,
                address1,
                address2,
                city,
                state,
                zip,
                phone,
                country,
                userGroup,
                orderId,
                subscriptionId,
                licenseModel,
                expirationDate,
                _settings.LicenseComment
            );
        }

        public LicenseKeyResult RenewSubscription(string subscriptionId, DateTime expirationDate)
        {
            return _licenseManager.RenewSubscription(subscriptionId, expirationDate);
        }

        public LicenseKeyResult RevokeActivation(string activationKey)
        {
            return _licenseManager.RevokeActivation(activationKey);
        }

        public List<License> GetAlllLicenses()
        {
            return _licenseManager.GetAllLicenses();
        }
    }
}
