/*
 * Subscription lengths; Unspecified and OneMonth share the values of None and Monthly.
 */
namespace MILAVEX.CaseDesigner.Common.Licensing
{
    public enum SubscriptionPeriod
    {
        None = 0,
        Monthly = 1,
        Annually = 2,
        Unspecified = None,
        OneMonth = Monthly,
        ThreeMonths = 3
    }
}
