/*
 * Describes a new license and its customer. Through RequiredForSubscription the license model
 * decides whether ExpirationDate and SubscriptionId must be present, which is only for
 * Subscription licenses. The customer fields carry their own Required and EmailAddress rules.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MILAVEX.CaseDesigner.Api.Contracts.CustomValidation;

namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class CreateLicenseRequest : IUsesLicenseModelValidation
{
    /// <summary>
    /// Required never fails on a non-nullable enum, so a missing value passes as the default
    /// Unknown.
    /// </summary>
    [Required]
    public LicenseModel LicenseModel { get; init; }

    [DataType(DataType.Date)]
    [RequiredForSubscription]
    public DateTime? ExpirationDate { get; init; }
    
    public string? OrderId { get; init; }

    [RequiredForSubscription]
    public string? SubscriptionId { get; init; }

    /// <summary>
    /// Defaults to an empty customer whose required strings are empty, so an omitted customer fails
    /// those rules wherever they are checked.
    /// </summary>
    public LicensedCustomerRequest Customer { get; init; } = new();
}

public class LicensedCustomerRequest
{
    [Required]
    public string CustomerId { get; init; } = string.Empty;
    
    [Required, EmailAddress]
    public string Email { get; init; } = string.Empty;
    
    [Required]
    public string Name { get; init; } = string.Empty;
    
    public string? Company { get; init; }
    
    public string? Address1 { get; init; }
    
    public string? Address2 { get; init; }
    
    public string? City { get; init; }
    
    public string? State { get; init; }
    
    public string? Zip { get; init; }
    
    public string? Country { get; init; }
    
    public string? Phone { get; init; }
}
