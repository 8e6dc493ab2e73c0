/*
 * Validates one property against the license model of the object that contains it: under a
 * Subscription license a null value fails with a message naming the member, and every other case
 * passes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MILAVEX.CaseDesigner.Api.Contracts.CustomValidation;

namespace MILAVEX.CaseDesigner.Api.Contracts.CustomValidation;

[AttributeUsage(AttributeTargets.Property)]
public class RequiredForSubscriptionAttribute : ValidationAttribute
{
    protected override ValidationResult? IsValid(
        object? value,
        ValidationContext validationContext)
    {
        // Throws instead of returning a failure, so using the attribute on a type without a
        // license model shows up as an exception during validation.
        if (validationContext.ObjectInstance is not IUsesLicenseModelValidation license)
            throw new Exception(
                "This attribute is only meant to be used on implementors of IUsesLicenseModelValidation");

        // For example, Subscription with a null ExpirationDate gives "ExpirationDate is required
        // for Subscription Licenses"; an empty string is not null, so it passes.
        return license.LicenseModel == LicenseModel.Subscription && value == null 
            ? new ValidationResult($"{validationContext.MemberName} is required for Subscription Licenses")
            : ValidationResult.Success;
    }
}
