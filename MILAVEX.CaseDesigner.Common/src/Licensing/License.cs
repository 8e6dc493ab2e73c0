/*
 * Immutable license record holding the activation and hardware keys, validation flags, customer,
 * license model, subscription and dates, with a shared Empty instance used as a sentinel.
 */
namespace MILAVEX.CaseDesigner.Common.Licensing;

public record License
{
    /// <summary>
    /// Because the key is required, every object initializer must set it, so this default is always
    /// overwritten.
    /// </summary>
    public required string ActivationKey { get; init; } = string.Empty;

    public required string HardwareKey { get; init; } = string.Empty;
    public string? ComputerId { get; init; } = string.Empty;

    public bool? IsValidatedOnServer { get; init; }

    public bool IsAdmin { get; init; }

    public bool IsValid { get; init; }

    public LicensedCustomer Customer { get; init; } = new LicensedCustomer();

    public LicenseModelType LicenseModel { get; init; }

    public SubscriptionPeriod SubscriptionPeriod { get; init; } = SubscriptionPeriod.Unspecified;

    public DateTime? ExpirationDate { get; init; }
    public DateTime? CreationDate { get; init; }

    public string? OrderId { get; init; }

    public static License Empty { get; } = new() { ActivationKey = string.Empty, HardwareKey = string.Empty };

    /// <summary>
    /// Uses record value equality against Empty rather than reference identity, so the result
    /// depends on how each property, including Customer, compares.
    /// </summary>
    public bool IsEmpty => this == Empty;

    public bool IsNotEmpty => !IsEmpty;

    public string SubscriptionId { get; init; } = string.Empty;

    /// <summary>
    /// All three customer fields must be non-blank; a whitespace-only value counts as missing.
    /// </summary>
    public bool HasValidCustomerData => !string.IsNullOrWhiteSpace( Customer.Id ) &&
       !string.IsNullOrWhiteSpace( Customer.Email ) &&
       !string.IsNullOrWhiteSpace( Customer.Name );
}
