/*
 * An immutable outcome of a license-server operation, built either from a QLM ILicenseInfo or from
 * an error message alone. WithSuccess copies every field, mapping the license model through
 * ToLicenseModelType and reading the subscription period from the product properties through
 * GetSubscriptionPeriod. The three WithError overloads differ in where the message comes from and
 * whether the activation key is kept.
 */
using QlmLicenseLib;
using System;

namespace MILAVEX.CaseDesigner.Common.Licensing
{
    public record LicenseKeyResult(
        bool Success,
        string ErrorMessage,
        string ActivationKey,
        DateTime? ExpirationDate,
        string SubscriptionId,
        LicenseModelType LicenseModel,
        string OrderId,
        string ComputerId,
        SubscriptionPeriod SubscriptionPeriod
    )
    {
        internal static LicenseKeyResult WithSuccess(ILicenseInfo licenseInfo)
        {
            return new LicenseKeyResult(
                true,
                string.Empty,
                licenseInfo.ActivationKey,
                licenseInfo.ExpiryDate,
                licenseInfo.SubscriptionID,
                licenseInfo.LicenseModel.ToLicenseModelType(),
                licenseInfo.OrderID,
                licenseInfo.ComputerID,
                licenseInfo.GetSubscriptionPeriod()
            );
        }

        /// <summary>
        /// The message comes from the license info itself, and the activation key is blanked even
        /// if the info carries one.
        /// </summary>
        internal static LicenseKeyResult WithError(ILicenseInfo licenseInfo)
        {
            return new LicenseKeyResult(
                false,
                licenseInfo.ErrorMessage,
                string.Empty,
                licenseInfo.ExpiryDate,
                licenseInfo.SubscriptionID,
                licenseInfo.LicenseModel.ToLicenseModelType(),
                licenseInfo.OrderID,
                licenseInfo.ComputerID,
                licenseInfo.GetSubscriptionPeriod()
            );
        }

        /// <summary>
        /// The caller supplies the message, and unlike the overload above this one keeps the info's
        /// activation key.
        /// </summary>
        internal static LicenseKeyResult WithError(string errorMessage, ILicenseInfo licenseInfo)
        {
            return new LicenseKeyResult(
                false,
                errorMessage,
                licenseInfo.ActivationKey,
                licenseInfo.ExpiryDate,
                licenseInfo.SubscriptionID,
                licenseInfo.LicenseModel.ToLicenseModelType(),
                licenseInfo.OrderID,
                licenseInfo.ComputerID,
                licenseInfo.GetSubscriptionPeriod()
            );
        }

        /// <summary>
        /// Used when there is no license info. The expiration is DateTime.MinValue rather than
        /// null, so callers that test for null will not see this as "no date".
        /// </summary>
        internal static LicenseKeyResult WithError(string errorMessage)
        {
            return new LicenseKeyResult(
                false,
                errorMessage,
                string.Empty,
                DateTime.MinValue,
                string.Empty,
                LicenseModelType.Unknown,
                string.Empty,
                string.Empty,
                SubscriptionPeriod.None
            );
        }
    }
}
