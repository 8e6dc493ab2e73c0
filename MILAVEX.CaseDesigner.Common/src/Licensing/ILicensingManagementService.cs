/*
 * Two licensing contracts. The management service creates, renews, upgrades, validates, looks up
 * and revokes licenses keyed by activation key or subscription id, and returns result objects
 * instead of throwing. The client service holds the current License, checks connectivity,
 * activates, revokes and validates, and checks features. It reports outcomes through
 * LicensingActionResultChanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Common.Licensing
{
    public interface ILicensingManagementService
    {
        /// <summary>
        /// The expiration date may be null here, unlike RenewSubscription and
        /// UpgradeTrialLicenseToSubscription, which both require one.
        /// </summary>
        LicenseKeyResult CreateLicense(LicenseModelType licenseModel, DateTime? expirationDate,
            string orderId, string subscriptionId,
            string email, string name, string customerId, string company,
            string address1, string address2, string city, string state, string zip,
            string phone, string country, string userGroup);
        LicenseKeyResult RenewSubscription(string subscriptionId, DateTime expirationDate);
        LicenseKeyResult UpgradeTrialLicenseToSubscription(string activationKey, DateTime expirationDate, string orderId, string subscriptionId);
        /// <summary>
        /// Checks an activation key against a computer key, so validation is tied to one machine.
        /// </summary>
        ValidateCredentialsResult Validate(string activationKey, string computerKey);
        LicenseKeyResult GetLicense(string activationKey);
        LicenseKeyResult GetSubscriptionLicense(string subscriptionId);
        LicenseKeyResult RevokeActivation(string activationKey);
        CustomerDataResult GetCustomerData(string emailAddress);
        List<License> GetAlllLicenses();
    }

    public interface ILicensingService
    {
        License License { get; }

        Task<bool> IsOnline();
        event EventHandler<LicenseActionEventArgs> LicensingActionResultChanged;

        /// <summary>
        /// Asynchronous, unlike Revoke and Validate, which run synchronously.
        /// </summary>
        Task<bool> Activate(string activationKey);

        // for license feature checking
        bool FeatureEnabled(LicenseFeature feature);
        bool Revoke();

        void Validate();

    }

}
