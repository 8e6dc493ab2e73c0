/*
 * Identifies a license by an activation key of at least ten characters, and sets its expiration
 * date, its required subscription id and an optional order id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class UpdateLicenseRequest
{
    [Required, MinLength(10)]
    public string ActivationKey { get; init; } = string.Empty;
    
    [Required]
    public DateTime ExpirationDate { get; init; }

    [Required]
    public string SubscriptionId { get; init; } = string.Empty;
    
    public string OrderId { get; init; } = string.Empty;
}
