// Stand-in for the QLM licence server client (QlmLicenseLib): licence and customer records as this project reads them.
namespace QlmLicenseLib;

public interface ILicenseInfo
{
    string ActivationKey { get; }
    string ComputerKey { get; }
    string ComputerID { get; }
    string ErrorMessage { get; }
    DateTime ExpiryDate { get; }
    DateTime NewExpiryDate { get; }
    string NewFeatures { get; }
    int NewFloatingSeats { get; }
    ELicenseModel LicenseModel { get; }
    string SubscriptionID { get; }
    string OrderID { get; }
    DateTime OrderDate { get; }
    string ProductProperties { get; }
    ReturnStatus Status { get; }
    EServerErrorCode ServerErrorCode { get; }
}

public class LicenseInfo : ILicenseInfo
{
    public string ActivationKey { get; set; } = string.Empty;
    public string ComputerKey { get; set; } = string.Empty;
    public string ComputerID { get; set; } = string.Empty;
    public string ErrorMessage { get; set; } = string.Empty;
    public DateTime ExpiryDate { get; set; }
    public DateTime NewExpiryDate { get; set; }
    public string NewFeatures { get; set; } = string.Empty;
    public int NewFloatingSeats { get; set; } = -1;
    public ELicenseModel LicenseModel { get; set; }
    public string SubscriptionID { get; set; } = string.Empty;
    public string OrderID { get; set; } = string.Empty;
    public DateTime OrderDate { get; set; }
    public string ProductProperties { get; set; } = string.Empty;
    public ReturnStatus Status { get; set; } = ReturnStatus.rsError;
    public EServerErrorCode ServerErrorCode { get; set; }
}

public interface IQlmCustomerInfo
{
    string FullName { get; }
    string Email { get; }
    string Phone { get; }
    string Company { get; }
    string Address1 { get; }
    string Address2 { get; }
    string City { get; }
    string State { get; }
    string Zip { get; }
    string Country { get; }
    string ExternalID { get; }
    string CreatedByAffiliate { get; }
}

public class QlmCustomerInfo : IQlmCustomerInfo
{
    public string FullName { get; set; }
    public string Email { get; set; }
    public string Phone { get; set; }
    public string Company { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string Country { get; set; }
    public string ExternalID { get; set; }
    public string CreatedByAffiliate { get; set; }
}
