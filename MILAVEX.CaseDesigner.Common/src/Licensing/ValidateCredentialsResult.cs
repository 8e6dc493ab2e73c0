/*
 * Pairs Validate's verdict with the customer id it found, which is empty when none.
 */
namespace MILAVEX.CaseDesigner.Common.Licensing
{
    public record ValidateCredentialsResult(bool IsValid, string CustomerId);
}
