/*
 * Lists prices for one customer in one currency, each entry pairing a part code with a price and a
 * factor; Prices starts as an empty list.
 */
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class PriceResponse
{
    public string Currency { get; set; } = string.Empty;
    public string CustomerId { get; set; } = string.Empty;
    public List<ProductPriceResponse> Prices { get; set; } = new();
}

public class ProductPriceResponse
{
    public string PartCode { get; set; } = string.Empty;
    public double Price { get; set; }
    public double Factor { get; set; }
}
