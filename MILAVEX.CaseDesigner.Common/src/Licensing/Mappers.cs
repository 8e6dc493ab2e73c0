/*
 * Extension methods that convert between the application's LicenseModelType and QLM's
 * ELicenseModel, and that read a subscription period out of a license's product-properties JSON.
 * Any value not listed maps to Unknown in both directions, so only Trial, Permanent and
 * Subscription survive a round trip.
 */
using QlmLicenseLib;
using System;

namespace MILAVEX.CaseDesigner.Common.Licensing
{
    internal static class Mappers
    {
        internal static ELicenseModel ToQlmLicenseModel(this LicenseModelType licenseModel)
        {
            return licenseModel switch
            {
                LicenseModelType.Trial => ELicenseModel.LicenseTrial,
                LicenseModelType.Permanent => ELicenseModel.LicensePermanent,
                LicenseModelType.Subscription => ELicenseModel.LicenseSubscription,
                _ => ELicenseModel.LicenseUnknown
            };
        }

        internal static LicenseModelType ToLicenseModelType(this ELicenseModel licenseModel)
        {
            return licenseModel switch
            {
                ELicenseModel.LicenseTrial => LicenseModelType.Trial,
                ELicenseModel.LicensePermanent => LicenseModelType.Permanent,
                ELicenseModel.LicenseSubscription => LicenseModelType.Subscription,
                _ => LicenseModelType.Unknown
            };
        }

        internal static SubscriptionPeriod GetSubscriptionPeriod(this ILicenseInfo licenseInfo)
        {
            SubscriptionPeriod subscriptionPeriod = SubscriptionPeriod.None;
            // A null license info, empty properties, or a missing or non-string property all yield
            // SubscriptionPeriod.None.
            if (licenseInfo is null)
            {
                return subscriptionPeriod;
            }

            string jsonData = licenseInfo.ProductProperties;
            if (!string.IsNullOrEmpty(jsonData))
            {
                QlmProductProperties properties = new QlmProductProperties(jsonData);
                // The period is read from the property named "SubscriptionPeriod" in the
                // "Subscription" group.
                IQlmProductProperty subscription = properties.GetProperty("Subscription", "SubscriptionPeriod");
                if (subscription is not null && subscription.PropValue is string value)
                {
#pragma warning disable
                    // The parse ignores case and also accepts numeric text. If it fails, TryParse
                    // writes the enum's default value into subscriptionPeriod, which replaces the
                    // None set above.
                    _ = Enum.TryParse(value, true, out subscriptionPeriod);
#pragma warning restore
                }
            }

            return subscriptionPeriod;
        }
    }
}
