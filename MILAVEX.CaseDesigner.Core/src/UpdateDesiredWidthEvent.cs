/*
 * Prism pub/sub event carrying a desired width as its double payload.
 */
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core
{
    public class UpdateDesiredWidthEvent : PubSubEvent<double>
    {
    }
}
