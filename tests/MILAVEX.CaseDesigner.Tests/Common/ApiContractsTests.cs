/*
 * Checks the data-annotation validation of CreateLicenseRequest: a Subscription licence needs both
 * an expiration date and a subscription id, while the Trial, Permanent and Unknown models pass
 * with neither.
 */
using System.ComponentModel.DataAnnotations;
using MILAVEX.CaseDesigner.Api.Contracts;
using MILAVEX.CaseDesigner.Api.Contracts.Request;

namespace MILAVEX.CaseDesigner.Tests.Common;

public class ApiContractsTests
{
    private static List<string?> Errors(object request)
    {
        var results = new List<ValidationResult>();
        // Passing true validates every property attribute, not just Required ones, and the
        // failures are collected in the list instead of being thrown.
        Validator.TryValidateObject(request, new ValidationContext(request), results, true);
        return results.Select(r => r.ErrorMessage).ToList();
    }

    [Fact]
    public void SubscriptionRequiresExpirationDateAndSubscriptionId()
    {
        // Order() sorts the messages, so the assertion does not depend on the order in which the
        // validator reports them.
        Assert.Equal(["ExpirationDate is required for Subscription Licenses", "SubscriptionId is required for Subscription Licenses"],
            Errors(new CreateLicenseRequest { LicenseModel = LicenseModel.Subscription }).Order());
        Assert.Empty(Errors(new CreateLicenseRequest
        {
            LicenseModel = LicenseModel.Subscription, ExpirationDate = DateTime.Today.AddMonths(1), SubscriptionId = "sub-1"
        }));
    }

    [Theory]
    [InlineData(LicenseModel.Trial)]
    [InlineData(LicenseModel.Permanent)]
    [InlineData(LicenseModel.Unknown)]
    public void OtherModelsMayOmitThem(LicenseModel model) => Assert.Empty(Errors(new CreateLicenseRequest { LicenseModel = model }));
}
