/*
 * Routed event arguments that carry the ExtendedLookupOption a display item click concerns, along
 * with the routed event and source passed to the base.
 */
using System.Windows;

namespace MILAVEX.CaseDesigner.Core.Menu;

public class DisplayItemClickEventArgs : RoutedEventArgs
{
    public DisplayItemClickEventArgs(RoutedEvent routedEvent, object source,
        ExtendedLookupOption extendedLookupOption) : base(routedEvent, source)
    {
        ExtendedLookupOption = extendedLookupOption;
    }

    public ExtendedLookupOption ExtendedLookupOption { get; }
}
