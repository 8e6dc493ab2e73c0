/*
 * Exposes the license model that subscription-dependent property validation reads from the object
 * being validated.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.CustomValidation;

public interface IUsesLicenseModelValidation
{
    LicenseModel LicenseModel { get; init; }
}
