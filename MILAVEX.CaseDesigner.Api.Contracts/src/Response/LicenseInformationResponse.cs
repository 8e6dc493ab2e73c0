/*
 * Reports either a license's details or an error. Only WithSuccess and WithError can build it,
 * because the constructor is private. The error text sits in a private field and is read through
 * HasError and Message instead of through a property.
 */
using System;
using MILAVEX.CaseDesigner.Common.Licensing;

namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class LicenseInformation
{
    
}

public class LicenseInformationResponse
{
    public string? ActivationKey { get; set; }
    
    public DateTime? ExpirationDateTime { get; set; }

    public string? SubscriptionId { get; set; }
    
    public SubscriptionPeriod SubscriptionPeriod { get; set; }

    public string? OrderId { get; set; }

    public LicenseModel LicenseModel { get; set; }

    /// <summary>
    /// Permanent licenses and null dates never expire; otherwise a date at or before the current
    /// UTC time counts as expired, so an expiry of exactly now is expired. The stored date is
    /// compared as it is, without converting its Kind.
    /// </summary>
    public bool IsExpired => 
        LicenseModel != LicenseModel.Permanent
        && ExpirationDateTime is not null 
        && ExpirationDateTime <= DateTime.UtcNow;

    public string? ComputerId { get; set; }
    
    private string? _errorMessage;

    private LicenseInformationResponse() {}
    
    /// <summary>
    /// Only activationKey and expirationDate may be passed as null here.
    /// </summary>
    public static LicenseInformationResponse WithSuccess(
        string subscriptionId,
        string? activationKey, 
        DateTime? expirationDate,
        LicenseModel licenseModel,
        string orderId,
        string computerId,
        SubscriptionPeriod subscriptionPeriod) => 
        new ()
        {
            SubscriptionId = subscriptionId,
            ActivationKey = activationKey,
            ExpirationDateTime = expirationDate,
            OrderId = orderId,
            LicenseModel = licenseModel,
            ComputerId = computerId,
            SubscriptionPeriod = subscriptionPeriod
        };

    /// <summary>
    /// Leaves every other property at its default, so an error response has LicenseModel Unknown
    /// and a null date, and IsExpired is therefore false.
    /// </summary>
    public static LicenseInformationResponse WithError(string message) =>
        new() {_errorMessage = message};

    /// <summary>
    /// An empty message counts as no error, so a response from WithError("") looks successful to
    /// HasError.
    /// </summary>
    public bool HasError() => !string.IsNullOrEmpty(_errorMessage);

    public string Message() =>
        _errorMessage ?? string.Empty;
}
