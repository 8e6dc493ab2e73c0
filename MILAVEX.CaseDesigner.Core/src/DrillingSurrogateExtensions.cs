/*
 * Supplies the ConvertToSurrogate call that DrillingSurrogate's implicit conversion from Drilling
 * relies on.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core
{
    public static class DrillingSurrogateExtensions
    {
        public static DrillingSurrogate ConvertToSurrogate(this Drilling drilling)
        {
            return  new DrillingSurrogate(drilling);
        }
    }
}
