namespace MILAVEX.CaseDesigner.Common.Licensing;

/// <summary>
/// Indicates the reason that an event occurred.
/// </summary>
public class LicenseActionEventArgs : EventArgs
{
    public LicenseActionType ValidationChangedReason { get; private init; }

    /// <summary>
    /// The setter stays private, but UpdateLicense can replace the value after the event args are
    /// created. Handlers that run later may therefore see a different license than earlier ones
    /// did.
    /// </summary>
    public License License { get; private set; }

    public string? Message { get; private init; }

    /// <summary>
    /// Only the static factories call this constructor, so each instance carries a known reason.
    /// Message is set only for the failure kinds.
    /// </summary>
    private LicenseActionEventArgs( LicenseActionType validationChangedReason, License? license = null, string? message = null )
    {
        ValidationChangedReason = validationChangedReason;
        // A null license becomes License.Empty, so the License property is never null.
        License = license ?? Licensing.License.Empty;
        Message = message;
    }


    /// <summary>
    /// Creates an instance that specifies that validation failed.
    /// </summary>
    public static LicenseActionEventArgs ValidationFailed( License license, string message ) =>
        new( LicenseActionType.ValidationFailed, license, message );

    /// <summary>
    /// Creates an instance that specifies that validation succeeded.
    /// </summary>
    public static LicenseActionEventArgs ValidationSucceeded( License license ) =>
        new( LicenseActionType.ValidationSucceeded, license );

    /// <summary>
    /// Creates an instance that specifies that the user has initiated the activation process.
    /// </summary>
    public static LicenseActionEventArgs ActivationStarted( License license ) =>
        new( LicenseActionType.ActivationStarted, license );

    /// <summary>
    /// Creates an instance that specifies that the activation process has succeeded.
    /// </summary>
    public static LicenseActionEventArgs ActivationSucceeded( License license ) =>
        new( LicenseActionType.ActivationSucceeded, license );

    /// <summary>
    /// Creates an instance that specifies that the activation process has failed.
    /// </summary>
    public static LicenseActionEventArgs ActivationFailed( License license, string error ) =>
        new( LicenseActionType.ActivationFailed, license, error );

    /// <summary>
    /// Creates an instance that specifies that the license has been revoked on the server.
    /// </summary>
    public static LicenseActionEventArgs ActivationRevoked( License license ) =>
        new( LicenseActionType.ActivationRevoked, license );

    /// <summary>
    /// This is internal so that only the library itself can swap the license on an event already
    /// raised, for example after the server returns updated data.
    /// </summary>
    internal void UpdateLicense( License license )
    {
        License = license;
    }
}
