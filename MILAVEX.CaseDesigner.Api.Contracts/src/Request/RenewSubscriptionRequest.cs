/*
 * Carries a new expiration date and subscription id; a missing date cannot fail Required and reads
 * as DateTime.MinValue.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class RenewSubscriptionRequest
{
    [Required]
    [DataType(DataType.Date)]
    public DateTime ExpirationDate { get; set; }

    [Required]
    public string SubscriptionId { get; set; } = string.Empty;
}
