using IsLicenseNet;
using System;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Common.Licensing
{
    public class DebuggingLicenseServiceMock : ILicensingService
    {
        public DebuggingLicenseServiceMock(LicenseServerSettings settings)
        {
            // The defaults after each ?? apply wherever this freshly constructed customer leaves a
            // field null.
            LicensedCustomer customerData = new();
            License = new License
            {
                ActivationKey = string.Empty,
                HardwareKey = string.Empty,
                Customer = new LicensedCustomer
                {
                    Id = customerData.Id ?? "-999999-",
                    Name = customerData.Name ?? "-Mocked User-",
                    Email = customerData.Email ?? "-tester@mail.example-",
                    SalesRegion = customerData.SalesRegion ?? "CDRETAILEU"
                },
                LicenseModel = LicenseModelType.Trial,
                ExpirationDate = DateTime.Today.AddDays(-1),
                IsValid = true
            };
            // This must follow the assignment above because SetLicenseProperties copies the
            // current License with a with-expression; without it, License would be null here.
            License = SetLicenseProperties();
        }

        private License SetLicenseProperties()
        {
#pragma warning disable
            // The local is fixed, so only the ELT_PRODUCTION arm is reached and the mapped model
            // is always Permanent.
            ELicenseType standAlone = ELicenseType.ELT_PRODUCTION;
#pragma warning restore
            return License with
            {
                LicenseModel = standAlone switch
                {
                    ELicenseType.ELT_TRIAL => LicenseModelType.Trial,
                    ELicenseType.ELT_SUBSCRIPTION => LicenseModelType.Subscription,
                    ELicenseType.ELT_PRODUCTION => LicenseModelType.Permanent,
                    ELicenseType.ELT_DEVELOPER => LicenseModelType.Trial,
                    _ => LicenseModelType.Unknown
                }
            };
        }

        public License License { get; private set; }

        public Task<bool> IsOnline()
        {
            return Task.FromResult(true);
        }

        public event EventHandler<LicenseActionEventArgs> LicensingActionResultChanged;

        public bool FeatureEnabled(LicenseFeature feature)
        {
            return false;
        }

        public async Task<bool> Activate(string activationKey)
        {
            // load the new license 
            License = License with
            {
                ActivationKey = activationKey ?? string.Empty
            };

            //Simulate starting the activation
            RaiseLicenseActionResultFinishedEvent(LicenseActionEventArgs.ActivationStarted(License));
            //Simulate service/qlm call has factilitated some delay (3 sec)
            await Task.Delay(3000);

            //start of mocking out results based on input activation parameter
            bool success = activationKey?.Equals("invalid", StringComparison.OrdinalIgnoreCase) is false;
            // The null-conditional call makes a null key fail as well: null?.Equals gives null,
            // and "null is false" is false. For "INVALID", Equals gives true, so success is false;
            // for "abc", Equals gives false, so success is true.
            License = License with
            {
                IsValid = success
            };
            if (success)
            {
                RaiseLicenseActionResultFinishedEvent(LicenseActionEventArgs.ActivationSucceeded(License));
                return true;
            }
            else
            {
                RaiseLicenseActionResultFinishedEvent(LicenseActionEventArgs.ActivationFailed(License, $"Mocked activation failure message"));
                return false;
            }
        }

        public bool Revoke()
        {
            // The revoked event carries the empty license, and the method always reports true.
            License = License.Empty;
            RaiseLicenseActionResultFinishedEvent(LicenseActionEventArgs.ActivationRevoked(License));
            return true;
        }

        public void Validate()
        {
            //start of mocking out results based on input activation parameter
            if (License.IsValid)
            {
                // Handlers get this event before IsAdmin is updated below, so they see the
                // previous IsAdmin value.
                RaiseLicenseActionResultFinishedEvent(LicenseActionEventArgs.ValidationSucceeded(License));
                License = License with
                {
                    IsAdmin = FeatureEnabled(LicenseFeature.Admin)
                };
            }
            else
            {
                RaiseLicenseActionResultFinishedEvent(LicenseActionEventArgs.ValidationFailed(License, $"Mocked validation failure message"));
            }
        }

        private void RaiseLicenseActionResultFinishedEvent(LicenseActionEventArgs args)
        {
            // The null-conditional invoke means that raising the event with no subscribers does
            // nothing.
            LicensingActionResultChanged?.Invoke(this, args);
        }
    }
}
