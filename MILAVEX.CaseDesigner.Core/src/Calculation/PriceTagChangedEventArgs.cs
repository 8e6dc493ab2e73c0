namespace MILAVEX.CaseDesigner.Core.Calculation;

/// <summary>
/// The price and weight of the active document after a calculation.
/// </summary>
public class PriceTagChangedEventArgs(double price, double weight) : EventArgs
{
    public double Price { get; } = price;
    public double Weight { get; } = weight;
}
