/*
 * Prism pub/sub event whose payload is a width as a double.
 */
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core
{
    public class SetToolPaletteWidthEvent : PubSubEvent<double>
    {
    }
}
