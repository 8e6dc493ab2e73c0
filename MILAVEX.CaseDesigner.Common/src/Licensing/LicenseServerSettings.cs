/*
 * Holds the configuration for reaching the license server and license database: keys, the web
 * service URL, the product description, file path and connection string. The Required attributes
 * let DataAnnotations validation report settings that are missing, each with its own message. Most
 * properties have defaults, so only values that are overwritten or left empty fail validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Common.Licensing;

public class LicenseServerSettings
{
    [Required(ErrorMessage = "License Server Rsa Public Key has not been configured.")]
    public string RsaPublicKey { get; set; } =
        "<RSAKeyValue><Modulus>" +
        "4DK1SdhuO1waywt6D7sP6wTH4ih7+6In5idGfFBDMj6O+7wtUFkM6lqFn1D//HT0tb090XG34hlGUyAO5sCZ" +
        "d2z5s54T70Z/DdFG8ef/61NFPxbKFYfUmD87swgRdDLQPzPCsIqECV0aIAXhldrLBY3JxGobsPlldiPo3mir" +
        "6pk=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";


    [Required(ErrorMessage = "License Server Public Key has not been configured.")]
    public string PublicKey { get; set; } = "F+FViE9WEKoLDA==";


    [Required(ErrorMessage = "License Server Communication Encryption Key has not been configured.")]
    public string CommunicationEncryptionKey { get; set; } = "<communication-encryption-key>";

    public string AdminEncryptionKey { get; set; } = "";

    [Required(ErrorMessage = "License Server Web Service Url has not been configured.")]
    public required string WebServiceUrl { get; set; }

    /// <summary>
    /// Optional factory for customer data; null when no initializer is configured.
    /// </summary>
    public Func<LicensedCustomer>? CustomerDataInitializer { get; set; }

    public bool UseMockedClientService { get; set; }

    [Required(ErrorMessage = "LicensedProduct has not been configured.")]
    public LicensedProduct Product { get; set; } = new();

    public string LicenseFilePath { get; set; } = string.Empty;

    public string LicenseComment { get; set; } = "";

    [Required(ErrorMessage = "QLM License DB connection string has not been configured.")]
    public string DbConnectionString { get; set; } = string.Empty;
}
