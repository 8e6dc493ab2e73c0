/*
 * Describes the product and version that a license belongs to, with defaults for id, name, major
 * version and Guid. The Required attributes let DataAnnotations validation report unset values. An
 * instance is the Product held by LicenseServerSettings.
 */
#nullable enable

using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Common.Licensing;

public class LicensedProduct
{
    [Required(ErrorMessage = "LicensedProduct Id has not been configured.")]
    public int Id { get; set; } = 2;

    [Required(ErrorMessage = "LicensedProduct Name has not been configured.")]
    public string? Name { get; set; } = "Casedesigner";

    [Required(ErrorMessage = "LicensedProduct Major Version has not been configured.")]
    public int MajorVersion { get; set; } = 2;

    [Required(ErrorMessage = "LicensedProduct Minor Version has not been configured.")]
    public int MinorVersion { get; set; }

    [Required(ErrorMessage = "LicensedProduct Guid has not been configured.")]
    public string Guid { get; set; } = "{00000000-0000-0000-0000-000000000000}";

    public string? EncryptionKey { get; set; } = string.Empty;
}
