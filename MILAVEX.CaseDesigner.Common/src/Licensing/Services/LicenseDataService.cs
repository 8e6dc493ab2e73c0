/*
 * Reads every license joined to its customer with one raw SQL query run through the EF Core
 * context, then maps each row to a License in memory. During mapping the license model text
 * becomes an enum, validity is computed from the model and expiry, and the subscription period is
 * parsed from a properties string. The column aliases in the query must match the parameter names
 * of LicenseDbRow for the rows to materialize.
 */
#nullable enable

using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;


namespace MILAVEX.CaseDesigner.Common.Licensing.Services;

public class LicenseDataService(LicenseDbContext dbContext)
{
    /// <summary>
    /// Retrieves all licenses from the database.
    /// </summary>
    public async Task<List<License>> GetAllLicensesAsync()
    {
        try
        {
            // The aliases ExpirationDate and SalesRegion rename the source columns to the names
            // LicenseDbRow expects.
            FormattableString sqlQuery = $"""
                SELECT 
                    qryLicenseInfo.ActivationKey, 
                    qryLicenseInfo.ComputerKey, 
                    qryLicenseInfo.ComputerID, 
                    qryLicenseInfo.CreationDate, 
                    qryLicenseInfo.SubscriptionExpiryDate AS ExpirationDate, 
                    qryLicenseInfo.LicenseModel, 
                    qryLicenseInfo.Properties, 
                    qryLicenseInfo.ReceiptID, 
                    qryCustomerInfo.ExternalID, 
                    qryCustomerInfo.Company, 
                    qryCustomerInfo.FullName, 
                    qryCustomerInfo.Email, 
                    qryCustomerInfo.CreatedByAffiliate AS SalesRegion 
                FROM dbo.qryLicenseInfo 
                INNER JOIN dbo.qryCustomerInfo ON qryLicenseInfo.UserID = qryCustomerInfo.CustomerID
             """;

            // ToListAsync loads all rows first, so the mapping below, including
            // GetSubscriptionPeriod, runs in memory rather than in SQL.
            var rows = await dbContext.Database.SqlQuery<LicenseDbRow>(sqlQuery).ToListAsync();

            var licenses = new List<License>();
            // A null activation key gives "..."; otherwise the first ten characters are kept, and
            // the range needs at least ten. Model text is matched case-sensitively, and anything
            // else becomes Unknown. IsValid is true for a permanent license. Otherwise it needs an
            // expiry later than local now: a row expiring yesterday gives false, and a null expiry
            // also gives false because the lifted comparison with null is false.
            licenses.AddRange(rows.Select(row => new License
            {
                ActivationKey = $"{row.ActivationKey?[..10]}...",
                HardwareKey = row.ComputerKey ?? string.Empty,
                ComputerId = row.ComputerId ?? string.Empty,
                CreationDate = row.CreationDate,
                ExpirationDate = row.ExpirationDate,
                LicenseModel = row.LicenseModel switch
                {
                    "trial" => LicenseModelType.Trial,
                    "subscription" => LicenseModelType.Subscription,
                    "permanent" => LicenseModelType.Permanent,
                    _ => LicenseModelType.Unknown,
                },
                Customer = new LicensedCustomer
                {
                    Id = row.ExternalID,
                    Company = row.Company,
                    Name = row.FullName,
                    Email = row.Email,
                    SalesRegion = row.SalesRegion,
                },
                IsValid = row.LicenseModel == "permanent" || row.ExpirationDate > DateTime.Now,
                SubscriptionPeriod = GetSubscriptionPeriod(row.Properties),
                SubscriptionId = row.ReceiptID ?? string.Empty
            }));

            return licenses;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Returns None for a null or empty string or a missing or non-string property. When parsing
    /// fails, TryParse overwrites period with the enum's default value. Matching ignores case and
    /// also accepts numeric strings.
    /// </summary>
    private SubscriptionPeriod GetSubscriptionPeriod(string? properties)
    {
        var period = SubscriptionPeriod.None;

        if (!string.IsNullOrEmpty(properties))
        {
            // The properties string is parsed by the licensing library, then looked up with the
            // keys "Subscription" and "SubscriptionPeriod".
            var axProduct = new QlmLicenseLib.QlmProductProperties(properties);

            var prop = axProduct.GetProperty("Subscription", "SubscriptionPeriod");
            if (prop is not null)
            {
                string? propValue = prop.PropValue as string;
                if (propValue is not null)
                {
                    _ = Enum.TryParse(propValue, ignoreCase: true, out period);
                }
            }
        }

        return period;
    }

    /// <summary>
    /// Positional record that SqlQuery fills by matching column names to parameter names. String
    /// columns can still arrive as null, which is why the mapping applies null checks and
    /// fallbacks.
    /// </summary>
    private record LicenseDbRow(
        string ActivationKey,
        string ComputerKey,
        string ComputerId,
        DateTime? CreationDate,
        DateTime? ExpirationDate,
        string LicenseModel,
        string Properties,
        string ExternalID,
        string Company,
        string FullName,
        string Email,
        string SalesRegion,
        string ReceiptID
    );

}
