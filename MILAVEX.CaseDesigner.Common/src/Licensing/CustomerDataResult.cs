/*
 * Carries the outcome of a customer-data lookup: a success flag, an error message, and the
 * customer's contact, company and id fields, built either from QlmLicenseLib customer info or from
 * an error alone.
 */
namespace MILAVEX.CaseDesigner.Common.Licensing;
public record CustomerDataResult( bool Success, string ErrorMessage,
    string CustomerName, string CustomerEmail, string CustomerPhone,
    string CustomerCompanyName, string CustomerCompanyAddress1, string CustomerCompanyAddress2, string CustomerCompanyCity,
    string CustomerCompanyState, string CustomerCompanyZipCode, string CustomerCompanyCountry,
    string CustomerId )
{

    /// <summary>
    /// Maps FullName to CustomerName, Company to CustomerCompanyName, Zip to CustomerCompanyZipCode
    /// and ExternalID to CustomerId, with an empty ErrorMessage.
    /// </summary>
    internal static CustomerDataResult WithSuccess( QlmLicenseLib.IQlmCustomerInfo licenseInfo ) => new( true,
        string.Empty,
        licenseInfo.FullName, licenseInfo.Email, licenseInfo.Phone,
        licenseInfo.Company, licenseInfo.Address1, licenseInfo.Address2, licenseInfo.City, licenseInfo.State,
        licenseInfo.Zip, licenseInfo.Country,
        licenseInfo.ExternalID );

    /// <summary>
    /// Every customer field is null here, so callers must check Success before reading them.
    /// </summary>
    internal static CustomerDataResult WithError( string errorMessage ) => new( false, errorMessage, null, null, null, null, null, null, null, null, null, null, null );
}
