/*
 * Immutable customer identity and contact record; LicenseDataService fills it from the joined
 * customer columns.
 */
#nullable enable

using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Common.Licensing;

public record LicensedCustomer()
{
    public string Id { get; init; }
    public string Company { get; init; }
    public string Name { get; init; }
    public string Email { get; init; }
    public string SalesRegion { get; init; }
}
