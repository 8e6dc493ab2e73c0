namespace MILAVEX.CaseDesigner.Common.Licensing
{
    public enum LicenseModelType
    {
        /// <summary>
        /// Unknown is 0, so an unset value never reads as Unlicensed.
        /// </summary>
        Unknown = 0,
        Unlicensed = 1,
        Trial = 2,
        Subscription = 3,
        Permanent = 4,
        // Names the app uses for the models above.
        None = Unknown,
        Offline = Unlicensed,
        Perpetual = Permanent
    }
}
