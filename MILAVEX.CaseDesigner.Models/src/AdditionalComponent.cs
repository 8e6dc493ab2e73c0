/*
 * Models an extra priced component line with quantity, weight and thumbnail, created either blank
 * or copied from a CaseComponent.
 */
namespace MILAVEX.CaseDesigner.Models;

public class AdditionalComponent
{
    public required string ComponentId { get; set; }
    public required string Code { get; set; }
    public required string Description { get; set; }
    public double Quantity { get; set; }
    public double Price { get; set; }

    public byte[] Thumbnail { get; set; } = [];
    public double Weight { get; set; }
    public ComponentCalculationUnit CalculationUnit { get; set; }

    /// <summary>
    /// Each call gives a fresh GUID as ComponentId, a quantity of 1 and the per-item unit.
    /// </summary>
    public static AdditionalComponent CreateEmpty(byte[]? thumbnail = null)
    {
        return new AdditionalComponent
        {
            ComponentId = Guid.NewGuid().ToString(),
            Quantity = 1,
            Price = 0,
            Code = string.Empty,
            Description = string.Empty,
            Thumbnail = thumbnail ?? [],
            Weight = 0,
            CalculationUnit = ComponentCalculationUnit.Item

        };
    }
    /// <summary>
    /// Copies id, price, weight and unit from the case component; for the thumbnail it uses
    /// cc.Thumb content first, then the argument, then an empty array.
    /// </summary>
    public static AdditionalComponent FromCaseComponent(CaseComponent cc, double amount = 1, byte[]? thumbnail = null) => new()
    {
        ComponentId = cc.ComponentId,
        Quantity = amount,
        Price = cc.Price,
        Code = cc.Code,
        Description = cc.Description,
        Thumbnail = cc.Thumb?.Content ?? thumbnail ?? [],
        Weight = cc.Weight,
        CalculationUnit = cc.CalculationUnit
    };
}
