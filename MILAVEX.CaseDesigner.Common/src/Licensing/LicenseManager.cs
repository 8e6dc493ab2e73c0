/*
 * Wraps one configured QlmLicense instance for two jobs: server-side administration and
 * client-side validation. The administration side creates customers and subscription keys, finds
 * keys by subscription id, renews, upgrades trials and revokes activations. The client side
 * validates the keys stored on this machine. Most server calls return an XML response that goes
 * through ParseResponse, whose boolean decides the next step and whose message is logged by
 * FalseWithErrorMessage or TrueWithInfoMessage. Subscriptions are tied to activation keys through
 * the ReceiptID field: GetActivationKeysBySubscriptionId filters on it, and CreateLicense and
 * UpgradeTrialToSubscriptionLicense write it. Start-up runs ReadLicenseKeysFromStorage,
 * ValidateWithReactivation and CreateLicenseInstance in that order, and Activate stores new keys
 * before rerunning that path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml;
using MILAVEX.CaseDesigner.Common.Internal;
using MILAVEX.CaseDesigner.Common.Licensing.Services;
using QlmLicenseLib;

namespace MILAVEX.CaseDesigner.Common.Licensing
{
    /// <summary>
    /// Management of Quick License Manager SDK licenses
    /// </summary>
    internal sealed class LicenseManager
    {
        /// <summary>
        /// Timeout value that IsOffline restores after each ping, which temporarily raises the
        /// instance's Timeout to 20000.
        /// </summary>
        private const int DefaultTimeout = 10000;

        /// <summary>
        /// Hardware identifier read once in the constructor and reused for activation, reactivation
        /// and local validation.
        /// </summary>
        private readonly string _computerId;
        private readonly IInternalLogger _logger;
        private readonly QlmLicense _qlmLicense;
        /// <summary>
        /// Optional dependency; only GetAllLicenses uses it, and that method throws when it is
        /// null.
        /// </summary>
        private readonly LicenseDataService? _licenseDataService;

        /// <summary>
        /// Configures the shared QlmLicense with keys stored in a folder, server validation and
        /// analytics on, and the offline timer off. Paths, URL, keys and product come from
        /// settings, which is read only here.
        /// </summary>
        public LicenseManager(IInternalLogger logger, LicenseServerSettings settings, LicenseDataService? licenseDataService = null)
        {
            _logger = logger;
            _licenseDataService = licenseDataService;
            _qlmLicense = new QlmLicense()
            {
                StoreKeysLocation = EStoreKeysTo.eStoreKeysToFolder,
                ValidateOnServer = true,
                PublishAnalytics = true,
                MaxDaysOffline = 1,
                Timeout = DefaultTimeout,
                MaxDaysOfflineTimerEnabled = false,
                LicenseFilePath = settings.LicenseFilePath,
                DefaultWebServiceUrl = settings.WebServiceUrl,
                RsaPublicKey = settings.RsaPublicKey,
                PublicKey = settings.PublicKey,
                CommunicationEncryptionKey = settings.CommunicationEncryptionKey,
                AdminEncryptionKey = settings.AdminEncryptionKey,
                EnableFastPing = true,
            };

            var product = settings.Product;
            // Product id, name, version and encryption key all come from settings.Product.
            _qlmLicense.DefineProduct(product.Id, product.Name, product.MajorVersion, product.MinorVersion, product.EncryptionKey, product.Guid);

            QlmHardware qlmHardware = new QlmHardware();
            // Computed once per manager; every later activation or validation call passes this
            // same value.
            _computerId = qlmHardware.GetUniqueSystemIdentifier2();
        }

        /// <summary>
        /// Retrieve all licenses from the License Admin
        /// </summary>
        public List<License> GetAllLicenses()
        {
            if (_licenseDataService == null)
            {
                throw new InvalidOperationException("LicenseDataService is not available. Ensure it is registered and injected.");
            }
            // Blocks on the async call; GetAwaiter().GetResult() rethrows the original exception
            // rather than wrapping it in an AggregateException.
            return _licenseDataService.GetAllLicensesAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Get the license information for a subscription
        /// </summary>
        public LicenseKeyResult GetSubscriptionLicenseInfo(string subscriptionId)
        {
            // Subscription ids map to activation keys through the ReceiptID query, which also
            // returns an empty list when the server response fails to parse, so that case is
            // reported as no keys found.
            var activationKeys = GetActivationKeysBySubscriptionId(subscriptionId);
            if (activationKeys.Count == 0)
            {
                return LicenseKeyResult.WithError($"No activation keys could be found for subscriptionId {subscriptionId}", new LicenseInfo());
            }
            // When several keys share one subscription id, only the first row returned by the
            // query is used.
            if (activationKeys != null && activationKeys.Count > 1)
            {
                _logger.LogWarning(
                    "Multiple activation keys found for activationKey {activationKey}. Using the first one.");
            }

            string activationKey = activationKeys[0];

            ILicenseInfo licenseInfo = _qlmLicense.GetLicenseInfo("", activationKey, false, out _, out _);
            if (licenseInfo != null)
            {
                // A key that resolves but maps to any model other than Subscription is rejected,
                // so this method never returns trial or permanent licenses.
                if (Mappers.ToLicenseModelType(licenseInfo.LicenseModel) == LicenseModelType.Subscription)
                {
                    return LicenseKeyResult.WithSuccess(licenseInfo);
                }
                else
                {
                    return LicenseKeyResult.WithError(
                        "An activation key was found, but is not for a subscription license.", new LicenseInfo());
                }
            }
            // Reached when the key from the ReceiptID query no longer resolves to license
            // information.
            return LicenseKeyResult.WithError("Failed to get license information.", new LicenseInfo());
        }

        /// <summary>
        /// Get the license information for an activation key
        /// </summary>
        public LicenseKeyResult GetLicense(string activationKey)
        {
            string xmlActivations;
            string xmlInfo;
            ILicenseInfo licenseInfo = _qlmLicense.GetLicenseInfo("", activationKey, false, out xmlActivations, out xmlInfo);


            // A value that does not resolve as an activation key is retried as a subscription id,
            // so callers may pass either kind of identifier; the subscription path's own error
            // text is replaced by a generic one.
            if (licenseInfo == null)
            {
                var subscriptionResult = GetSubscriptionLicenseInfo(activationKey);
                if (!subscriptionResult.Success)
                {
                    return LicenseKeyResult.WithError("Failed to get license information.", new LicenseInfo());
                }
                return subscriptionResult;

            }
            return LicenseKeyResult.WithSuccess(licenseInfo);
        }

        /// <summary>
        /// Check if the license information is valid
        /// </summary>
        public bool IsValidLicenseInformation(string activationKey, string computerKey)
        {
            ILicenseInfo[] activations = _qlmLicense.GetActivatedSystems("", activationKey, out string responseXml);
            // True when any activated system has exactly this computer key, using case-sensitive
            // string Equals. A null result is treated as an empty array. When nothing matches, the
            // short-circuit calls FalseWithErrorMessage, which logs the server's response XML and
            // supplies the false.
            return (activations ?? []).Any(x => x.ComputerKey.Equals(computerKey)) || FalseWithErrorMessage(responseXml);

        }

        /// <summary>
        /// Renew/update subscription
        /// </summary>
        public LicenseKeyResult RenewSubscription(string subscriptionId, DateTime newExpiryDate)
        {
            // Uses the same ReceiptID lookup and first-key rule as GetSubscriptionLicenseInfo.
            var activationKeys = GetActivationKeysBySubscriptionId(subscriptionId);
            if (activationKeys.Count == 0)
            {
                return LicenseKeyResult.WithError($"No License found for activationKey {subscriptionId}",
                    new LicenseInfo());
            }
            if (activationKeys != null && activationKeys.Count > 1)
            {
                _logger.LogWarning(
                    "Multiple activation keys found for activationKey {activationKey}. Using the first one.");
            }
            string activationKey = activationKeys[0];
            // The private overload re-reads license info whether or not the renewal succeeded, so
            // the error result below still carries the key's current state.
            if (RenewSubscription(activationKey, newExpiryDate, out var licenseInfo))
            {
                return LicenseKeyResult.WithSuccess(licenseInfo);
            }
            return LicenseKeyResult.WithError("Subscription renewal failed!", licenseInfo);
        }

        /// <summary>
        /// Revoke client activation
        /// </summary>
        public LicenseKeyResult RevokeActivation(string activationKey)
        {
            // Releases the activation on the server, then re-reads the key so the success result
            // shows its state after release. On failure, the ErrorMessage comes from the
            // LicenseInfo that ParseResponse filled from the release response.
            LicenseKeyResult InactivateActivationKey(string activationKey)
            {
                _qlmLicense.ReleaseLicense("", activationKey, "", out string releaseResponse);
                if (!ParseResponse(releaseResponse, out var licenseInfo))
                    return LicenseKeyResult.WithError(licenseInfo.ErrorMessage);
                var result = _qlmLicense.GetLicenseInfo("", activationKey, false, out _, out _);
                return LicenseKeyResult.WithSuccess(result);
            }

            // The last out value is the raw server response for this lookup. The key must resolve
            // and that response must parse before any release is attempted.
            var info = _qlmLicense.GetLicenseInfo("", activationKey, false, out _, out string getLicenseResponse);
            if (info == null)
            {
                return LicenseKeyResult.WithError($"ActivationKey '{activationKey}' is invalid");
            }
            if (!ParseResponse(getLicenseResponse, out _))
            {
                return LicenseKeyResult.WithError(info);
            }
            // An activation counts as active only when both ComputerID and ComputerKey are set;
            // otherwise there is nothing to release and an error is returned.
            if (string.IsNullOrEmpty(info.ComputerID) || string.IsNullOrEmpty(info.ComputerKey))
            {
                return LicenseKeyResult.WithError($"ActivationKey key '{activationKey}' is not activated");
            }
           return InactivateActivationKey(activationKey);
        }

        /// <summary>
        /// Create a subscription license
        /// </summary>
        public LicenseKeyResult CreateLicense(
                string email,
                string name,
                string externalId,
                string company,
                string address1,
                string address2,
                string city,
                string state,
                string zip,
                string phone,
                string country,
                string userGroup,
                string orderId,
                string subscriptionId,
                LicenseModelType licenseModel,
                DateTime? expirationDate,
                string comment)
        {
            // The stored key comment is set here to a fixed text, whatever value was passed in; a
            // subscription with an expiry date prefixes it with the chosen period.
            comment = "Created by CaseDesigner API";
            string subscriptionPeriod = null;
            // A subscription without an expiration date keeps its subscriptionId, but
            // subscriptionPeriod stays null, so no period property is sent.
            if (licenseModel == LicenseModelType.Subscription)
            {
                if (expirationDate.HasValue)
                {
                    var remaining = expirationDate.Value - DateTime.Now;
                    // The period follows the time left until expiry. An expiry 45 days ahead gives
                    // TotalDays 45 > 31, so ThreeMonths; 20 days ahead, exactly 31.0 days, or a
                    // past date all give OneMonth.
                    SubscriptionPeriod period = remaining.TotalDays > 31 ? SubscriptionPeriod.ThreeMonths : SubscriptionPeriod.OneMonth;
                    subscriptionPeriod = GetSubscriptionPeriodProductProperty(period);

                    // The comment becomes the period's string form, then " - ", then the fixed
                    // text.
                    comment = $"{period} - {comment}";
                }
            }
            else
            {
                // Non-subscription licenses drop the subscription id, which skips the duplicate
                // check and leaves the ReceiptID written below empty inside its quotes.
                subscriptionId = null;
            }

            // Check for dupes
            if (subscriptionId != null)
            {
                // Any existing key whose ReceiptID equals this id blocks creation, so one
                // subscription id maps to at most one key created here.
                if (GetActivationKeysBySubscriptionId(subscriptionId).Count > 0)
                {
                    return LicenseKeyResult.WithError($"Subscription with id {subscriptionId} already exists.",
                        new LicenseInfo());
                }
            }

            ELicenseModel model = Mappers.ToQlmLicenseModel(licenseModel);

            // The customer is created, or updated when the email already exists, before the key;
            // only an rsError status stops the flow.
            ILicenseInfo customerResult = CreateOrUpdateCustomer(email, name, externalId, company, address1, address2, city, state, zip, phone, country, userGroup);
            if (customerResult?.Status == ReturnStatus.rsError)
            {
                return LicenseKeyResult.WithError(customerResult);
            }

            // A missing expiration date is passed as DateTime.MinValue. The order is created
            // approved, with the mapped model, the comment, the serialized period property and the
            // order id.
            _qlmLicense.CreateActivationKeyWithExpiryDateEx9("", email, [], 1, 1, 0, true, null, null, null,
                null, expirationDate ?? DateTime.MinValue, -1, DateTime.MinValue, false, model, comment,
                EOrderStatus.osApproved, subscriptionPeriod, orderId, out var createKeyResponse);
            if (ParseResponse(createKeyResponse, out ILicenseInfo licenseInfo))
            {
                // Writes the subscription id into ReceiptID with single quotes inside the double
                // quotes; for example, "sub_1" gives ReceiptID="'sub_1'". This is the field that
                // GetActivationKeysBySubscriptionId filters on.
                string licenseArguments = $"<licenseArguments ReceiptID=\"'{subscriptionId}'\" />";
                _qlmLicense.UpdateLicenseInfo("", licenseInfo.ActivationKey, licenseArguments, out var updateInfoResponse);
                if (ParseResponse(updateInfoResponse, out _))
                {
                    // Re-read so the returned info includes the ReceiptID just written.
                    licenseInfo = _qlmLicense.GetLicenseInfo("", licenseInfo.ActivationKey, false, out _, out _);
                    return LicenseKeyResult.WithSuccess(licenseInfo);
                }
            }
            // If the ReceiptID update fails, the key has already been created, yet an error is
            // returned carrying the info parsed from the creation response.
            return LicenseKeyResult.WithError(licenseInfo);
        }

        /// <summary>
        /// Turns an existing key into a subscription by writing ReceiptID, OrderID and LicenseModel
        /// to it, then renewing it to expiryDate. It is refused when the subscription id is already
        /// linked to a key.
        /// </summary>
        public LicenseKeyResult UpgradeTrialToSubscriptionLicense(string activationKey, DateTime expiryDate, string orderId, string subscriptionId)
        {
            if (GetActivationKeysBySubscriptionId(subscriptionId).Count > 0)
            {
                return LicenseKeyResult.WithError($"Subscription with id {subscriptionId} already exists.", new LicenseInfo());
            }
            
            var licenseArguments =
                $"<licenseArguments \r\n   ReceiptID=\"'{subscriptionId}'\"\r\n   OrderID=\"'{orderId}'\" \r\n   LicenseModel='3'/>";
            _qlmLicense.UpdateLicenseInfo("", activationKey, licenseArguments, out var updateInfoResponse);
            // Renewal runs only if the update response parses. On success, the renewal overwrites
            // licenseInfo with the re-read key. If the update fails, the error carries the info
            // parsed from the update response.
            if (ParseResponse(updateInfoResponse, out var licenseInfo) && RenewSubscription(activationKey, expiryDate, out licenseInfo))
            {
                return LicenseKeyResult.WithSuccess(licenseInfo);
            }
            return LicenseKeyResult.WithError(licenseInfo);
        }

        /// <summary>
        /// Get a customer with email address
        /// </summary>
        public CustomerDataResult GetCustomerData(string emailAddress)
        {
            IQlmCustomerInfo[] infos = _qlmLicense.GetCustomersInfoEx("", "email", "=", $"'{emailAddress?.Replace("'", "''")}'");
            if (infos is { Length: > 0 })
            {
                return CustomerDataResult.WithSuccess(infos[0]);
            }
            return CustomerDataResult.WithError($"No customer found with email address {emailAddress}");

        }

        /// <summary>
        /// Always re-reads the key after the renewal attempt so callers can report its current
        /// expiry. On success, the new expiry date is logged.
        /// </summary>
        private bool RenewSubscription(string activationKey, DateTime newExpiryDate, out ILicenseInfo licenseInfo)
        {
            bool result = _qlmLicense.RenewSubscription("", activationKey, newExpiryDate, out string renewSubscriptionResponse);
            licenseInfo = _qlmLicense.GetLicenseInfo("", activationKey, false, out _, out _);
            if (!result)
            {
                return FalseWithErrorMessage(renewSubscriptionResponse);
            }
            return TrueWithInfoMessage($"Subscription renewed successfully until {licenseInfo.ExpiryDate}.");
        }

        /// <summary>
        /// Filters the qryLicenseInfo data set on ReceiptID, doubling single quotes; for example,
        /// "a'b" gives ReceiptID='a''b', and a null id gives ReceiptID=''. Any response that fails
        /// to parse yields an empty list, not an exception.
        /// </summary>
        private List<string> GetActivationKeysBySubscriptionId(string subscriptionId)
        {
            string dataSet = string.Empty;
            string xmlResponse = null;
            _qlmLicense.GetDataSetEx(string.Empty, "qryLicenseInfo", "ReceiptID='" + subscriptionId?.Replace("'", "''") + "'", ref dataSet, ref xmlResponse);

            if (ParseResponse(xmlResponse, out ILicenseInfo licenseInfo))
            {
                var keys = new List<string>();
                // Takes the ActivationKey column value from each row, in row order, and casts each
                // value to string.
                keys.AddRange(ParseDataSet(dataSet, "ActivationKey").Cast<string>());
                return keys;
            }
            return new List<string>();
        }

        /// <summary>
        /// Reads an XML-serialized DataSet and returns one column's values from its first table. A
        /// null or empty string, or no tables or rows, gives an empty list. A column name missing
        /// from the table makes the row indexer throw.
        /// </summary>
        private static List<object> ParseDataSet(string dataSet, string columnName)
        {
            DataSet ds = new DataSet();
            // XmlResolver is null, so external resources referenced by the document are not
            // resolved.
            XmlReader xmlReader = new XmlTextReader(dataSet, XmlNodeType.Document, null) { XmlResolver = null };
            List<object> data = new List<object>();
            if (!string.IsNullOrEmpty(dataSet))
            {
                ds.ReadXml(xmlReader);

                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRowCollection rows = ds.Tables[0].Rows;
                    if (rows.Count > 0)
                    {
                        foreach (DataRow x in rows)
                        {
                            data.Add(x[columnName]);
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Tries to add the customer first. When the server reports ecUserExists, it updates the
        /// customer found by email with the same data. It returns the info parsed from whichever
        /// call ran last. userGroup is stored as CreatedByAffiliate, which GetLicensedCustomer
        /// reads back as SalesRegion.
        /// </summary>
        private ILicenseInfo CreateOrUpdateCustomer(string email, string name, string externalId, string company, string address1, string address2, string city, string state, string zip, string phone, string country, string userGroup)
        {
            QlmCustomerInfo info = new QlmCustomerInfo()
            {
                Email = email,
                FullName = name,
                ExternalID = externalId,
                Company = company,
                Address1 = address1,
                Address2 = address2,
                City = city,
                State = state,
                Zip = zip,
                Phone = phone,
                Country = country,
                CreatedByAffiliate = userGroup
            };

            _qlmLicense.AddUserEx2("", info, true, out string addUserResponse);
            ParseResponse(addUserResponse, out var customerInfo);
            if (customerInfo.ServerErrorCode == EServerErrorCode.ecUserExists)
            {
                _qlmLicense.UpdateUserEx3("", email, info, ref addUserResponse);
                ParseResponse(addUserResponse, out customerInfo);
            }
            return customerInfo;
        }

        /// <summary>
        /// Produces a serialized product-properties block holding one string property,
        /// Subscription/SubscriptionPeriod, whose value is the period's string form. The id string
        /// is passed as is.
        /// </summary>
        private string GetSubscriptionPeriodProductProperty(SubscriptionPeriod subscriptionPeriod)
        {
            QlmProductProperties properties = new QlmProductProperties();
            properties.AddProductProperty("{69c2a1c6-28af-444c-b9dc-11946f1d2e98}", "Subscription",
                        "SubscriptionPeriod", "string", "", $"{subscriptionPeriod}");
            return properties.Serialize();
        }


        /// <summary>
        /// Reads the stored keys, validates them with possible reactivation, and builds the
        /// License. Success or error follows license.IsValid, which is the validation result.
        /// Activate also ends here after storing new keys.
        /// </summary>
        public ValidationResult ValidateOnStartup()
        {
            var keys = ReadLicenseKeysFromStorage();
            var activationKey = keys.ActivationKey;
            var computerKey = keys.ComputerKey;

            var valid = ValidateWithReactivation(activationKey, computerKey, _computerId);
            var license = CreateLicenseInstance(activationKey, computerKey, valid);
            return license.IsValid ? ValidationResult.WithSuccess("License is valid", license) : ValidationResult.WithError("License validation failed.", license);
        }

        public ValidationResult Activate(string activationKey)
        {
            if (string.IsNullOrEmpty(activationKey))
                return ValidationResult.WithError("No activation key provided.", License.Empty);
            // Activation needs a reachable server; the ping check comes before any activation
            // request.
            if (IsOffline())
                return ValidationResult.WithError("Activation failed, can't reach license server", License.Empty);

            // Binds the key to this machine's hardware identifier and machine name.
            _qlmLicense.ActivateLicense("", activationKey, _computerId, Environment.MachineName, string.Empty, string.Empty, out string activateResponse);
            if (ParseResponse(activateResponse, out var licenseInfo))
            {
                // The returned computer key is stored before ValidateOnStartup, so that method
                // reads the new pair from storage.
                _qlmLicense.StoreKeys(activationKey, licenseInfo.ComputerKey);
                return ValidateOnStartup();
            }
            // On failure, ErrorMessage comes from the LicenseInfo that ParseResponse filled from
            // the activation response.
            return ValidationResult.WithError("Activation failed: " + licenseInfo.ErrorMessage, License.Empty);
        }

        /// <summary>
        /// The LicenseFeature enum value is passed to the SDK as its integer feature id.
        /// </summary>
        public bool IsFeatureEnabled(LicenseFeature feature) => _qlmLicense.IsFeatureEnabled((int)feature);

        /// <summary>
        /// Releases this machine's activation on the server, then deletes the locally stored keys.
        /// It returns false, keeping the keys, when the server is unreachable or an exception is
        /// thrown.
        /// </summary>
        public bool RevokeLocalLicense()
        {
            var keys = ReadLicenseKeysFromStorage();
            var activationKey = keys.ActivationKey;
            var computerKey = keys.ComputerKey;

            try
            {
                if (IsOffline())
                {
                    _logger.LogError("Cannot revoke license, license server is unreachable.");     
                    return false;
                }

                _qlmLicense.ReleaseLicense("", activationKey, Environment.MachineName, computerKey, out string response);
                // A failed release response is only logged; the local keys are still deleted and
                // true is returned.
                ParseResponse(response, out _);
                _qlmLicense.DeleteKeys();
                return true;
            }
            catch (Exception ex)
            {
                
                _logger.LogError($"Unexpected error while revoking license {ex}");
                return false;
            }
        }

        /// <summary>
        /// Rotation may replace the stored computer key before any validation. Local validation
        /// always runs, and a server result of false rejects at once. A null server result
        /// (suspended or expired activation) falls through to the local outcome.
        /// </summary>
        private bool ValidateWithReactivation(string activationKey, string computerKey, string computerId)
        {
            computerKey = TryRotateComputerKey(activationKey) ?? computerKey;
            var isValidOnLocalStatus = ValidateLicense(computerKey, computerId);
            bool? isValidOnServer = null;

            if (_qlmLicense.ValidateOnServer)
            {
                // Local validation alone is not enough here: a false from the server overrides a
                // passing local check, while a true from the server does not override a failing
                // one.
                isValidOnServer = ValidateAndReactivateOnServer(computerId, activationKey, computerKey);
                if (isValidOnServer is not null && !(bool)isValidOnServer)
                    return false;
            }

            // A version mismatch or an expired evaluation, while online with server validation on,
            // is settled by a reactivation attempt; otherwise the local result decides. Both flags
            // read the shared instance's status after the calls above.
            return (WrongProductVersion || EvaluationExpired) && !IsOffline() && _qlmLicense.ValidateOnServer
                ? ReactivateKey(computerId, activationKey, out _)
                : isValidOnLocalStatus;
        }

        /// <summary>
        /// Reads the stored activation and computer keys. When both are empty and an evaluation key
        /// is configured, that key becomes the activation key with an empty computer key.
        /// </summary>
        private (string ActivationKey, string ComputerKey) ReadLicenseKeysFromStorage()
        {
            string activationKey = string.Empty, computerKey = string.Empty;
            _qlmLicense.ReadKeys(ref activationKey, ref computerKey);

            if (string.IsNullOrEmpty(activationKey) && string.IsNullOrEmpty(computerKey) &&
                !string.IsNullOrEmpty(_qlmLicense.EvaluationLicenseKey))
            {
                activationKey = _qlmLicense.EvaluationLicenseKey;
            }

            return (activationKey, computerKey);
        }

        /// <summary>
        /// Validity depends only on the status flags read after ValidateLicenseEx; the returned
        /// message is only logged. An empty computer key, as with a bare evaluation key, fails
        /// before any SDK call.
        /// </summary>
        private bool ValidateLicense(string computerKey, string computerId)
        {
            // Check if no license key was found
            if (string.IsNullOrEmpty(computerKey))
                return FalseWithErrorMessage("No license key was found.");

            // Validate the license key
            string message = _qlmLicense.ValidateLicenseEx(computerKey, computerId);

            // Get the license status
            ELicenseStatus status = _qlmLicense.GetStatus();

            // Check for invalid conditions
            if (status.HasFlag(ELicenseStatus.lsComputerIDMismatch) ||
                status.HasFlag(ELicenseStatus.lsExpired) ||
                status.HasFlag(ELicenseStatus.lsTampered) ||
                status.HasFlag(ELicenseStatus.lsTerminalServer) ||
                status.HasFlag(ELicenseStatus.lsDateRollback) ||
                status.HasFlag(ELicenseStatus.lsVersionMismatch) ||
                status.HasFlag(ELicenseStatus.lsEvaluationExpired))
            {
                // Any one of the seven flags makes the key invalid, and the full flag set is
                // included in the logged message.
                return FalseWithErrorMessage($"{message} --Flags: {status}");
            }

            // If all checks pass, log the success and return true
            return TrueWithInfoMessage($"License is valid. --Flags: {status}");
        }

        /// <summary>
        /// Returns true for valid, false for invalid, and null when a successful server call
        /// reports a suspended or expired activation. Its caller treats null as deferring to local
        /// validation.
        /// </summary>
        private bool? ValidateAndReactivateOnServer(string computerId, string activationKey, string computerKey)
        {
            ILicenseInfo info = new LicenseInfo();
            EServerErrorCode errorCode = default;
            string errorMessage = default;
            bool result = _qlmLicense.ValidateLicenseOnServerEx2("", activationKey, computerKey, computerId,
                            Environment.MachineName, false, ref info, ref errorCode, ref errorMessage);
            if (!result)
            {
                // Check that the reason for the invalid license was not due to an error that 
                // the reactivation logic may resolve.
                bool canResolveError = errorCode == EServerErrorCode.ecLicenseAlreadyUsed || errorCode == EServerErrorCode.ecComputerIDTampered;
                if (canResolveError)
                {
                    // Will try to re-activate once to see if the license server already has a new version for the license
                    if (ReactivateKey(computerId, activationKey, out _))
                    {
                        return TrueWithInfoMessage($"Reactivation succeeded after first server validation failed with error: {errorCode}");
                    }
                }
                return FalseWithErrorMessage(errorMessage);
            }

            //License validation success
            if (errorCode is EServerErrorCode.ecActivationSuspended or EServerErrorCode.ecActivationExpired)
            {
                // The license is no longer available.
                return null;
            }

            // Check whether the license has to be re-activated on client side
            if (errorCode == EServerErrorCode.ecNone)
            {
                // MinValue, an empty string and -1 mean no pending change. Any pending expiry,
                // feature or floating-seat change triggers a reactivation so the stored computer
                // key reflects it.
                if (info.NewExpiryDate != DateTime.MinValue || !string.IsNullOrEmpty(info.NewFeatures) || info.NewFloatingSeats != -1)
                {
                    if (!ReactivateKey(computerId, activationKey, out _))
                    {
                        return FalseWithErrorMessage("Reactivation attempt failed.");
                    }
                }
            }
            // Success logs the server message together with its error code.
            return TrueWithInfoMessage($"{errorMessage}, SEC: {errorCode}");
        }

        /// <summary>
        /// Requests a new computer key from the server and accepts it only when the response parses
        /// and the key passes local validation. Only then is it stored and returned through
        /// computerKey, which stays null on every failure path.
        /// </summary>
        private bool ReactivateKey(string computerId, string activationKey, out string computerKey)
        {
            computerKey = null;
            if (IsOffline())
            {
                return FalseWithErrorMessage("Cannot connect to the License Server.");
            }

            _qlmLicense.ReactivateLicense(_qlmLicense.DefaultWebServiceUrl, activationKey, computerId, out var reactivateResult);
            if (ParseResponse(reactivateResult, out ILicenseInfo result) && ValidateLicense(result.ComputerKey, computerId))
            {
                _qlmLicense.StoreKeys(activationKey, result.ComputerKey);
                computerKey = result.ComputerKey;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attempt to rotate the computer key.
        /// This method checks if the activation belongs to this computer and performs reactivation.
        /// </summary>
        /// <param name="activationKey">The activation key to use</param>
        /// <returns>New computer key if rotation was successful, otherwise null</returns>
        private string? TryRotateComputerKey(string activationKey)
        {
            if (string.IsNullOrEmpty(activationKey))
            {
                return null;
            }

            var info = _qlmLicense.GetLicenseInfo(string.Empty, activationKey, false, out _, out _ );
            // The key's ComputerID is compared with the machine name, not with _computerId;
            // rotation happens only when they match.
            if (info != null && info.ComputerID == Environment.MachineName)
            {
                // The revoke result is ignored; reactivation is attempted whether or not the
                // release succeeded.
                RevokeActivation(activationKey);
                if (ReactivateKey(_computerId, activationKey, out var computerKey))
                {
                    return computerKey;
                }
            }

            return null;
        }

        /// <summary>
        /// Each access re-reads the shared instance's status, so both properties reflect its latest
        /// validation.
        /// </summary>
        private bool WrongProductVersion => _qlmLicense.GetStatus().HasFlag(ELicenseStatus.lsVersionMismatch);
        private bool EvaluationExpired => _qlmLicense.GetStatus().HasFlag(ELicenseStatus.lsEvaluationExpired);

        /// <summary>
        /// Runs the blocking ping on a thread-pool thread.
        /// </summary>
        public Task<bool> IsOfflineAsync() => Task.Run(IsOffline);

        /// <summary>
        /// Pings the server with a longer Timeout, and the finally block puts DefaultTimeout back
        /// even when the ping throws. A successful ping means online.
        /// </summary>
        private bool IsOffline()
        {
            try
            {
                _qlmLicense.Timeout = 20000;
                return !_qlmLicense.PingEx("", out _, out _);
            }
            finally
            {
                _qlmLicense.Timeout = DefaultTimeout;
            }
        }

        /// <summary>
        /// These setters change the shared instance for the rest of its life; nothing in this class
        /// resets them.
        /// </summary>
        internal void ActivateAdminMode(string key) => _qlmLicense.AdminEncryptionKey = key;
        internal void SimulateOffLineMode() => _qlmLicense.SimulateNoConnectivity = true;
        internal void SimulateDateTime(DateTime dateTime) => _qlmLicense.SimulatedDateTime = dateTime;


        /// <summary>
        /// Get licensed customer
        /// </summary>
        public LicensedCustomer GetLicensedCustomer(string activationKey)
        {
            // A null customer yields empty id, name and email. SalesRegion is null when the
            // affiliate value is null or the literal "None".
            IQlmCustomerInfo customerInfo = _qlmLicense.GetCustomerInfo("", activationKey);
            return new LicensedCustomer
            {
                Id = customerInfo?.ExternalID ?? string.Empty,
                Name = customerInfo?.FullName ?? string.Empty,
                Email = customerInfo?.Email ?? string.Empty,
                SalesRegion = customerInfo?.CreatedByAffiliate == null || 
                              customerInfo.CreatedByAffiliate == "None" ? null : customerInfo.CreatedByAffiliate
            };
        }

        /// <summary>
        /// Combines the shared instance's current type, expiry and feature state with the key's
        /// license info. The validity flag is passed in, not recomputed.
        /// </summary>
        private License CreateLicenseInstance(string activationKey, string computerKey, bool valid)
        {
            ILicenseInfo info = _qlmLicense.GetLicenseInfo("", activationKey, false, out _, out _);

            var license = new License
            {
                IsValidatedOnServer = !IsOffline(),
                ActivationKey = activationKey,
                HardwareKey = computerKey,
                LicenseModel = _qlmLicense.LicenseType switch
                {
                    ELicenseType.eLicenseTypeEvaluation or ELicenseType.eLicenseTypeTrial => LicenseModelType.Trial,
                    ELicenseType.eLicenseTypePermanent or ELicenseType.eLicenseTypePerpetual => LicenseModelType.Permanent,
                    ELicenseType.eLicenseTypeSubscription or ELicenseType.eLicenseTypeFloating => LicenseModelType.Subscription,
                    _ => LicenseModelType.Unknown
                },
                IsValid = valid,
                IsAdmin = _qlmLicense.IsFeatureEnabled(1),
                Customer = GetLicensedCustomer(activationKey),
                ExpirationDate = _qlmLicense.ExpiryDate,
                SubscriptionPeriod = Mappers.GetSubscriptionPeriod(info),
                CreationDate = info?.OrderDate,
                OrderId = info?.OrderID
            };
            return license;
        }

        /// <summary>
        /// Starts from a new LicenseInfo that ParseResults fills in, so callers can read
        /// ErrorMessage after a false result. Messages logged here carry the caller name
        /// ParseResponse, not the outer method's name.
        /// </summary>
        private bool ParseResponse(string response, out ILicenseInfo licenseInfo)
        {
            licenseInfo = new LicenseInfo();
            string message = string.Empty;
            if (_qlmLicense.ParseResults(response, ref licenseInfo, ref message))
            {
                return TrueWithInfoMessage(message);
            }
            return FalseWithErrorMessage(message);
        }

        /// <summary>
        /// Logs and returns false, so it can be used directly in return statements and || chains.
        /// For example, a call from ValidateLicense logs "lmgr: ValidateLicense:  : No license key
        /// was found.".
        /// </summary>
        private bool FalseWithErrorMessage(string errorMessage, [CallerMemberName] string caller = null)
        {
            caller = caller != null ? caller + ": " : string.Empty ;
            _logger.LogError("lmgr: " + caller +" : " + errorMessage);
            return false;
        }

        /// <summary>
        /// Logs at info level and returns true; the caller name comes from CallerMemberName, for
        /// example "lmgr: Activate: " followed by the message.
        /// </summary>
        private bool TrueWithInfoMessage(string infoMessage, [CallerMemberName] string caller = null)
        {
            caller = caller != null ? caller + ": " : string.Empty;
            _logger.LogInfo("lmgr: " + caller + infoMessage);
            return true;
        }

        /// <summary>
        /// Log all relevant QlmLicense properties to the logger.
        /// Excludes any non-gettable properties.
        /// </summary>
        public void LogQlmLicenseDetails()
        {
            // When converting the features throws, the exception is swallowed and "n/a" is logged
            // instead.
            var qlmLicense = _qlmLicense;
            string featuresString = "n/a";
            try
            {
                featuresString = qlmLicense.ConvertFeaturesToString(qlmLicense.GetFeatures());
            }
            catch { }

            // Fields marked <REDACTED> print that literal instead of their values, and set-only
            // properties print a fixed placeholder. Everything else is read from the instance and
            // written as a single info entry.
            string qlmLicenseDetails = $@"DebugMode: {qlmLicense.DebugMode}
CommunicationEncryptionKey: {"<REDACTED>"}
AdminEncryptionKey: {"<REDACTED>"}
FloatingDbPassword: {"<REDACTED>"}
Duration: {qlmLicense.Duration}
Features: {featuresString}
ProductID: {qlmLicense.ProductID}
MajorVersion: {qlmLicense.MajorVersion}
MinorVersion: {qlmLicense.MinorVersion}
DaysLeft: {qlmLicense.DaysLeft}
ExpiryDate: {qlmLicense.ExpiryDate}
LogFile: <CANNOT READ THIS BECAUSE SET ONLY>
Version: {qlmLicense.Version}
LicenseType: {qlmLicense.LicenseType}
NumberOfLicenses: {qlmLicense.NumberOfLicenses}
ProxyUser: {qlmLicense.ProxyUser}
ProxyPassword: {"<REDACTED>"}
ProxyDomain: {qlmLicense.ProxyDomain}
ProxyHost: {qlmLicense.ProxyHost}
ProxyPort: {qlmLicense.ProxyPort}
UseProxyServer: {qlmLicense.UseProxyServer}
EnableRedirectUrl: {qlmLicense.EnableRedirectUrl}
EnableDRSite: {qlmLicense.EnableDRSite}
RedirectorUrl: {qlmLicense.RedirectorUrl}
EnableClientLanguageDetection: {qlmLicense.EnableClientLanguageDetection}
PrivateKey: {"<REDACTED>"}
PublicKey: {qlmLicense.PublicKey}
BackwardCompatible: {qlmLicense.BackwardCompatible}
EvaluationPerUser: {qlmLicense.EvaluationPerUser}
WSCredentials: {qlmLicense.WSCredentials}
VerifyTrust: {qlmLicense.VerifyTrust}
LimitTerminalServerInstances: {qlmLicense.LimitTerminalServerInstances}
FavorMachineLevelLicenseKey: {qlmLicense.FavorMachineLevelLicenseKey}
ReadPreviousVersionKeys: {qlmLicense.ReadPreviousVersionKeys}
ReadIsLicensePathFromRegistry: {qlmLicense.ReadIsLicensePathFromRegistry}
StoreKeysLocation: {qlmLicense.StoreKeysLocation}
StoreKeysOptions: {qlmLicense.StoreKeysOptions}
DefaultWebServiceUrl: {qlmLicense.DefaultWebServiceUrl}
Write32bitRegistryEntries: {qlmLicense.Write32bitRegistryEntries}
PingDateFormat: {qlmLicense.PingDateFormat}
OverrideKeyStoreRegistry: {qlmLicense.OverrideKeyStoreRegistry}
EncryptionAlgorithm: {qlmLicense.EncryptionAlgorithm}
ExeWrapperShowWizardBeforeExpiry: {qlmLicense.ExeWrapperShowWizardBeforeExpiry}
EnableSoapExtension: {qlmLicense.EnableSoapExtension}
LoadDllFromMemory: {qlmLicense.LoadDllFromMemory}
RegistrationFreeAssembly: {qlmLicense.RegistrationFreeAssembly}
FavorLoadDllFromMemory: {qlmLicense.FavorLoadDllFromMemory}
EnableFastPing: {qlmLicense.EnableFastPing}
FloatingLicenseMaxOfflineDuration: {qlmLicense.FloatingLicenseMaxOfflineDuration}
FloatingLicenseDbPath: {qlmLicense.FloatingLicenseDbPath}
LicenseEngineLibrary: {qlmLicense.LicenseEngineLibrary}
ProductName: {qlmLicense.ProductName}
SdkLicense: <CANNOT READ THIS BECAUSE SET ONLY>
DateTamperingGracePeriod: {qlmLicense.DateTamperingGracePeriod}
MaxDaysOffline: {qlmLicense.MaxDaysOffline}
MaxDaysOfflineTimerEnabled: {qlmLicense.MaxDaysOfflineTimerEnabled}
ValidateOnServer: {qlmLicense.ValidateOnServer}
PublishAnalytics: {qlmLicense.PublishAnalytics}
RsaPublicKey: {qlmLicense.RsaPublicKey}
ValidateDllIntegrity: {qlmLicense.ValidateDllIntegrity}
ApplicationVersion: {qlmLicense.ApplicationVersion}
ExpiryDateRoundHoursUp: {qlmLicense.ExpiryDateRoundHoursUp}
OfflinePeriodExceededAction: {qlmLicense.OfflinePeriodExceededAction}
QlmTimerFrequency: {qlmLicense.QlmTimerFrequency}
QlmTimerDelayStart: {qlmLicense.QlmTimerDelayStart}
SimulateNoConnectivity: {qlmLicense.SimulateNoConnectivity}
SimulatedDateTime: {qlmLicense.SimulatedDateTime}
StoreKeysCommonDataFolder: {qlmLicense.StoreKeysCommonDataFolder}
StoreKeysCommonDataFilename: {qlmLicense.StoreKeysCommonDataFilename}
EvaluationLicenseKey: {qlmLicense.EvaluationLicenseKey}
Timeout: {qlmLicense.Timeout}
EnableMultibyte: {qlmLicense.EnableMultibyte}
LicenseBinding: {qlmLicense.LicenseBinding}
ComputerIdentifier: {qlmLicense.ComputerIdentifier}
UniqueSystemIdentifierExceptions: {qlmLicense.UniqueSystemIdentifierExceptions}
DownloadLicenseFile: {qlmLicense.DownloadLicenseFile}
DownloadProductProperties: {qlmLicense.DownloadProductProperties}
PreviousRsaPublicKeys: {qlmLicense.PreviousRsaPublicKeys}
PreviousPublicKeys: {qlmLicense.PreviousPublicKeys}
AllowGenericKeys: {qlmLicense.AllowGenericKeys}
MaxDaysOfflineDuringTrial: {qlmLicense.MaxDaysOfflineDuringTrial}
LicenseBindingPerFeature: {qlmLicense.LicenseBindingPerFeature}";

            _logger.LogInfo(qlmLicenseDetails);
        }
    }
}
