namespace MILAVEX.CaseDesigner.Common.Licensing
{
    public enum LicenseActionType
    {
        /// <summary>
        /// Members after None count up from 1 in declared order, so append new ones at the end.
        /// </summary>
        None = 0,
        ActivationStarted,
        ActivationFailed,
        ActivationSucceeded,
        ValidationSucceeded,
        ValidationFailed,
        ActivationRevoked,
        // Names the app's handlers use for the reasons above; the last two are raised nowhere.
        Activate = ActivationStarted,
        ActivationSuccessful = ActivationSucceeded,
        NewLicense = ActivationSucceeded,
        ValidationPassed = ValidationSucceeded,
        ValidationSuccessful = ValidationSucceeded,
        Failed = ValidationFailed,
        Revoke = ActivationRevoked,
        RevocationFailed = ActivationRevoked,
        ValidationException,
        ValidatedOffline
    }
}
