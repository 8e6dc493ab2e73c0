// Stand-in for the QLM licence server client (QlmLicenseLib): written from this project's callers. There is no
// licence server here and no key is made or accepted: every activation, validation, ping and server call fails.
namespace QlmLicenseLib;

public class QlmLicense
{
    private const string NoServer = "No licence server: this stand-in refuses every licence request.";
    private string _activationKey = string.Empty, _computerKey = string.Empty;

    /// <summary>
    /// The settable properties in this list are only stored. No method of this stub reads any of
    /// them, while the real client uses them to steer key storage, server calls and licence checks.
    /// </summary>
    public EStoreKeysTo StoreKeysLocation { get; set; }
    public bool ValidateOnServer { get; set; }
    public bool PublishAnalytics { get; set; }
    public int MaxDaysOffline { get; set; }
    public int Timeout { get; set; }
    public bool MaxDaysOfflineTimerEnabled { get; set; }
    public string LicenseFilePath { get; set; }
    public string DefaultWebServiceUrl { get; set; }
    public string RsaPublicKey { get; set; }
    public string PublicKey { get; set; }
    public string CommunicationEncryptionKey { get; set; }
    public string AdminEncryptionKey { get; set; }
    public bool EnableFastPing { get; set; }
    public bool SimulateNoConnectivity { get; set; }
    public DateTime SimulatedDateTime { get; set; }
    public string EvaluationLicenseKey { get; set; }
    public int ProductID { get; private set; }
    public string ProductName { get; private set; }
    public int MajorVersion { get; private set; }
    public int MinorVersion { get; private set; }
    /// <summary>
    /// These read-only values are never set, so they stay at their defaults. LicenseType is 0,
    /// which names no member; ExpiryDate is DateTime.MinValue; DaysLeft is 0; Version is null. The
    /// real client fills them when a key is validated.
    /// </summary>
    public ELicenseType LicenseType { get; }
    public DateTime ExpiryDate { get; }
    public int DaysLeft { get; }
    public int Duration { get; }
    public int NumberOfLicenses { get; }
    public string Version { get; }
    public bool DebugMode { get; set; }
    public string ProxyUser { get; set; }
    public string ProxyDomain { get; set; }
    public string ProxyHost { get; set; }
    public int ProxyPort { get; set; }
    public bool UseProxyServer { get; set; }
    public bool EnableRedirectUrl { get; set; }
    public bool EnableDRSite { get; set; }
    public string RedirectorUrl { get; set; }
    public bool EnableClientLanguageDetection { get; set; }
    public bool BackwardCompatible { get; set; }
    public bool EvaluationPerUser { get; set; }
    public string WSCredentials { get; set; }
    public bool VerifyTrust { get; set; }
    public bool LimitTerminalServerInstances { get; set; }
    public bool FavorMachineLevelLicenseKey { get; set; }
    public bool ReadPreviousVersionKeys { get; set; }
    public bool ReadIsLicensePathFromRegistry { get; set; }
    public string StoreKeysOptions { get; set; }
    public bool Write32bitRegistryEntries { get; set; }
    public string PingDateFormat { get; set; }
    public bool OverrideKeyStoreRegistry { get; set; }
    public string EncryptionAlgorithm { get; set; }
    public bool ExeWrapperShowWizardBeforeExpiry { get; set; }
    public bool EnableSoapExtension { get; set; }
    public bool LoadDllFromMemory { get; set; }
    public bool RegistrationFreeAssembly { get; set; }
    public bool FavorLoadDllFromMemory { get; set; }
    public int FloatingLicenseMaxOfflineDuration { get; set; }
    public string FloatingLicenseDbPath { get; set; }
    public string LicenseEngineLibrary { get; set; }
    public int DateTamperingGracePeriod { get; set; }
    public bool ValidateDllIntegrity { get; set; }
    public string ApplicationVersion { get; set; }
    public bool ExpiryDateRoundHoursUp { get; set; }
    public string OfflinePeriodExceededAction { get; set; }
    public int QlmTimerFrequency { get; set; }
    public int QlmTimerDelayStart { get; set; }
    public string StoreKeysCommonDataFolder { get; set; }
    public string StoreKeysCommonDataFilename { get; set; }
    public bool EnableMultibyte { get; set; }
    public string LicenseBinding { get; set; }
    public string ComputerIdentifier { get; set; }
    public string UniqueSystemIdentifierExceptions { get; set; }
    public bool DownloadLicenseFile { get; set; }
    public bool DownloadProductProperties { get; set; }
    public string PreviousRsaPublicKeys { get; set; }
    public string PreviousPublicKeys { get; set; }
    public bool AllowGenericKeys { get; set; }
    public int MaxDaysOfflineDuringTrial { get; set; }
    public bool LicenseBindingPerFeature { get; set; }

    /// <summary>
    /// Only the id, name and versions are kept. The encryption key and guid are dropped, though the
    /// real client needs them to read its licence keys.
    /// </summary>
    public void DefineProduct(int id, string name, int majorVersion, int minorVersion, string encryptionKey, string guid)
        => (ProductID, ProductName, MajorVersion, MinorVersion) = (id, name, majorVersion, minorVersion);

    // Keys live only in this instance; nothing is written anywhere.
    public void StoreKeys(string activationKey, string computerKey) => (_activationKey, _computerKey) = (activationKey, computerKey);
    public void ReadKeys(ref string activationKey, ref string computerKey) => (activationKey, computerKey) = (_activationKey, _computerKey);
    public void DeleteKeys() => (_activationKey, _computerKey) = (string.Empty, string.Empty);

    public string ValidateLicenseEx(string computerKey, string computerId) => NoServer;
    // No key can be verified without the licence engine, so every key counts as not genuine.
    public ELicenseStatus GetStatus() => ELicenseStatus.lsTampered;
    /// <summary>
    /// Every feature reads as off. The real client answers from the features carried by the
    /// validated key.
    /// </summary>
    public bool IsFeatureEnabled(int feature) => false;
    public int[] GetFeatures() => [];
    public string ConvertFeaturesToString(int[] features) => string.Join(",", features);

    public bool PingEx(string webServiceUrl, out string response, out string serverDate)
    {
        (response, serverDate) = (NoServer, string.Empty);
        return false;
    }

    public bool ParseResults(string response, ref ILicenseInfo licenseInfo, ref string message)
    {
        message = response ?? NoServer;
        licenseInfo = new LicenseInfo { ErrorMessage = message };
        return false;
    }

    public void ActivateLicense(string webServiceUrl, string activationKey, string computerId, string computerName, string qlmVersion, string userData, out string response) => response = NoServer;
    public void ReactivateLicense(string webServiceUrl, string activationKey, string computerId, out string response) => response = NoServer;
    public void ReleaseLicense(string webServiceUrl, string activationKey, string computerId, out string response) => response = NoServer;
    public void ReleaseLicense(string webServiceUrl, string activationKey, string computerName, string computerKey, out string response) => response = NoServer;

    public bool ValidateLicenseOnServerEx2(string webServiceUrl, string activationKey, string computerKey, string computerId, string computerName,
        bool needsActivation, ref ILicenseInfo licenseInfo, ref EServerErrorCode errorCode, ref string errorMessage)
    {
        errorMessage = NoServer;
        return false;
    }

    public ILicenseInfo GetLicenseInfo(string webServiceUrl, string activationKey, bool includeActivations, out string activations, out string response)
    {
        (activations, response) = (string.Empty, NoServer);
        return null;
    }

    public ILicenseInfo[] GetActivatedSystems(string webServiceUrl, string activationKey, out string response)
    {
        response = NoServer;
        return [];
    }

    public IQlmCustomerInfo GetCustomerInfo(string webServiceUrl, string activationKey) => null;
    public IQlmCustomerInfo[] GetCustomersInfoEx(string webServiceUrl, string field, string op, string value) => [];

    public void GetDataSetEx(string webServiceUrl, string table, string filter, ref string dataSet, ref string response) => response = NoServer;
    public void UpdateLicenseInfo(string webServiceUrl, string activationKey, string licenseArguments, out string response) => response = NoServer;
    public void AddUserEx2(string webServiceUrl, IQlmCustomerInfo customer, bool returnExisting, out string response) => response = NoServer;
    public void UpdateUserEx3(string webServiceUrl, string email, IQlmCustomerInfo customer, ref string response) => response = NoServer;

    public bool RenewSubscription(string webServiceUrl, string activationKey, DateTime expiryDate, out string response)
    {
        response = NoServer;
        return false;
    }

    public void CreateActivationKeyWithExpiryDateEx9(string webServiceUrl, string email, int[] features, int productId, int majorVersion,
        int minorVersion, bool useMultipleActivationsKey, string vendor, string userData1, string affiliateId, string orderId1,
        DateTime expiryDate, int expiryDuration, DateTime maintenanceExpiry, bool floating, ELicenseModel licenseModel, string comment,
        EOrderStatus orderStatus, string productProperties, string orderId, out string response) => response = NoServer;
}

public class QlmHardware
{
    /// <summary>
    /// Returns the machine name, where the real client derives an identifier from the computer's
    /// hardware.
    /// </summary>
    public string GetUniqueSystemIdentifier2() => Environment.MachineName;
}
