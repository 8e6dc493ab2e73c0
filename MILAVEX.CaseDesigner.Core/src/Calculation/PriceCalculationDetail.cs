/*
 * Describes one line of a price calculation for a component. It holds plain settable values only,
 * so Amount is not derived from Quantity, Price or WastePercentage here.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.Calculation
{
  public class PriceCalculationDetail
  {
    public string Code { get; set; }
    public string ComponentId { get; set; }
    public string Description { get; set; }
    public double Quantity { get; set; }
    public double Price { get; set; }
    public double Amount { get; set; }
    public double WastePercentage { get; set; }
    public double TotalMachiningWorkUnits { get; set; }
    public double TotalAssemblyWorkUnits { get; set; }
    public string QuantityUnitAbbreviation { get; set; }
    public ComponentCalculationUnit CalculationUnit { get; set; }
  }
}
