/*
 * Pairs a component id with an amount and a price.
 */
namespace MILAVEX.CaseDesigner.Models;

public class AdditionalComponentBases
{
    public required string ComponentId { get; set; }
    public double Amount { get; set; }
    public double Price { get; set; }

}
