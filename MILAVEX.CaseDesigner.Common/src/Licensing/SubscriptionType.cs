/*
 * Subscription billing kinds, with Unknown as the zero default.
 */
namespace MILAVEX.CaseDesigner.Common.Licensing
{
    public enum SubscriptionType
    {
        Unknown = 0,
        Monthly = 1,
        Annual = 2
    }
}
