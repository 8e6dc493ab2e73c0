/*
 * Holds the result of one price calculation: per-component detail lines, extra-component lines,
 * and a chain of totals. The totals run from material amounts through the markups and machining
 * and assembly times to the final price, with the settings object attached. The class only stores
 * values. It computes nothing and checks no relation between the totals, so the code that fills it
 * must keep them consistent.
 */
using System;
using System.Collections.Generic;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.Calculation
{
  public class PriceCalculation
  {
    /// <summary>
    /// Both detail collections are plain IEnumerable properties with no initializer, so each is
    /// null until assigned.
    /// </summary>
    public IEnumerable<PriceCalculationDetail> PriceCalculationDetails { get; set; }
    public IEnumerable<PriceCalculationDetail> ExtraComponentsPriceCalculationDetails { get; set; }
    public DateTime Date { get; set; }
    public double Sub { get; set; }
    public double TotalMaterialWithExtraComponentsAmount { get; set; }
    public double MaterialPurchaseMarkupAmount { get; set; }
    public double MaterialWithPurchaseMarkupAmount { get; set; }
    public double MaterialMarkupAmount { get; set; }
    public double MaterialWithPurchaseAndMaterialMarkupAmount { get; set; }
    public double TotalMachiningTimeQuantity { get; set; }
    public double TotalMachiningTimeAmount { get; set; }
    public double TotalAssemblyTimeQuantity { get; set; }
    public double TotalAssemblTimeAmount { get; set; }
    public double TotalAmountBeforeGeneralMarkup { get; set; }
    public double GeneralMarkupAmount { get; set; }
    public double TotalPrice { get; set; }
    public PriceCalculationSettings CalculationSettings { get; set; }
  }
}
