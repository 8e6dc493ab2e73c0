/*
 * Declares an async price calculation over case components and an event raised for price tag
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core.Calculation;

public interface IPriceCalculationService
{
    event EventHandler<PriceTagChangedEventArgs> TagChanged;

    Task<PriceCalculation> GetPriceCalculationAsync(IEnumerable<Models.CaseComponent> components);
}
