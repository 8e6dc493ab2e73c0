/*
 * Computes a price breakdown and total weight for the active document's case components, fastener
 * drillings and additional components, using markup, waste and work-unit rates from the price
 * calculation settings. A document hardware change or a settings save leads to Calculate.
 * Calculate runs the full breakdown, keeps only its total price, recomputes the weight and raises
 * TagChanged with both. GetPriceCalculationAsync reloads the rate fields from the settings object
 * on every call before building the detail lines. It then merges hybrid aluminium-joint extrusions
 * and appends fastener lines. It converts to imperial units if needed, and finally rolls the lines
 * up through the markup chain.
 */
using System.Collections.ObjectModel;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Core.Calculation
{
    public class PriceCalculationService : IPriceCalculationService
    {
        /// <summary>
        /// Divisor applied to each Size axis in GetQuantityByCalculationUnit.
        /// </summary>
        private const double DimensionFactor = 1000;
        private const int RoundingPrecision = 2;

        /// <summary>
        /// Rate fields that ReadPriceCalculationSettings overwrites at the start of each
        /// GetPriceCalculationAsync call; they are only meaningful after that call.
        /// </summary>
        private double _assemblyBasePrice;
        private double _generalMarkup;
        private double _materialMarkup;
        private double _materialPurchaseMarkup;
        private double _wastePercentageCalculationUnitLength;
        private double _wastePercentageCalculationUnitSurface;
        private double _machiningWorkUnitPrice;
        private double _assemblyWorkUnitPrice;
        /// <summary>
        /// Last computed total price and weight, cached so RaisePriceTagChanged can report both
        /// together.
        /// </summary>
        private double _price;
        private double _weight;

        private readonly IDocumentManagerService _documentManagerService;
        private readonly DataServices.IComponentDataService _componentDataService;
        private readonly ISettingsManager _settingsManager;
        private readonly PriceCalculationSettings _priceCalculationSettings;
        private readonly GeneralSettings _generalSettings;
        /// <summary>
        /// Read from the general settings object on each access, so the current unit system always
        /// applies.
        /// </summary>
        private UnitSystem UnitSystem => _generalSettings.UnitSystem;

        /// <summary>
        /// Looks up both settings objects by type from the injected list, then subscribes to the
        /// document and settings events that trigger Calculate.
        /// </summary>
        public PriceCalculationService(
            List<Settings.ISettings> settings,
            IDocumentManagerService documentManagerService,
            DataServices.IComponentDataService componentDataService,
            ISettingsManager settingsManager)
        {
            _priceCalculationSettings = settings.GetByTypeOrDefault<PriceCalculationSettings>();
            _generalSettings = settings.GetByTypeOrDefault<GeneralSettings>();

            _documentManagerService = documentManagerService;
            _documentManagerService.ActiveDocumentHardwareChanged += ActiveDocumentHardwareChanged;

            _componentDataService = componentDataService;

            _settingsManager = settingsManager;
            _settingsManager.SettingsSaved += SettingsManagerSettingsSaved;
        }

        private async void ActiveDocumentHardwareChanged(object sender, IEnumerable<Models.CaseComponent> hardware) => await Calculate(hardware);

        private async void SettingsManagerSettingsSaved(object sender, SettingsSavedEventArgs e)
        {
            // When no document is active this passes null, and Calculate's IsNotUsable check
            // decides whether anything runs.
            IEnumerable<Models.CaseComponent> activeDocumentHardware = _documentManagerService.ActiveDocument?.CaseComponents;
            await Calculate(activeDocumentHardware);
        }

        public event EventHandler<PriceTagChangedEventArgs> TagChanged;

        public async Task<PriceCalculation> GetPriceCalculationAsync(IEnumerable<Models.CaseComponent> components)
        {
            // Must run first, because every markup, waste and work-unit field used below comes
            // from this refresh.
            ReadPriceCalculationSettings();

            // Works on a snapshot of the active document's components, so the later filtering does
            // not enumerate the live observable collection.
            ObservableCollection<Models.CaseComponent> caseComponentsList = _documentManagerService.ActiveDocument.CaseComponents;
            List<Models.CaseComponent> componentsCopy = new(caseComponentsList.Count);
            componentsCopy.AddRange(caseComponentsList);
            List<Models.CaseComponent> caseComponents = componentsCopy;

            List<PriceCalculationDetail> details = GetPriceCalculationDetails();

            List<Models.CaseComponent> hybridExtrusions = new();
            hybridExtrusions.AddRange(caseComponents
                .Where(x => x.SubCategoryType == Models.ComponentSubCategory.AluminumJoint));

            // The hybrid merge only applies when the aluminium joints include at least two
            // different ComponentIds.
            if (hybridExtrusions.Count != 0 && hybridExtrusions.DistinctBy(x => x.ComponentId).Count() > 1)
            {
                // Takes the first joint whose "UseOppositeEdgeExtrusionForCalculation" property
                // value is the boolean true; a missing property yields null and does not match.
                Models.CaseComponent oppositeHybridExtrusion = hybridExtrusions.FirstOrDefault(x => x.AdditionalProperties.Find("UseOppositeEdgeExtrusionForCalculation")?.Value is true);
                if (oppositeHybridExtrusion != null)
                {
                    PriceCalculationDetail hybridExtrusionDetails = details.FirstOrDefault(x => x.ComponentId == oppositeHybridExtrusion.ComponentId);
                    // The opposite extrusion is located by matching this stored code against the
                    // Code of the grouped detail lines.
                    string hybridExtrusionCodeForCalculation = oppositeHybridExtrusion.AdditionalProperties.GetValue("OppositeEdgeExtrusionCode")?.ToString();
                    PriceCalculationDetail oppositeHybridExtrusionDetails = details.FirstOrDefault(x => x.Code == hybridExtrusionCodeForCalculation);

                    // MATH FOR HYBRID
                    if (oppositeHybridExtrusionDetails != null && hybridExtrusionDetails != null)
                    {
                        oppositeHybridExtrusionDetails.Quantity += hybridExtrusionDetails.Quantity;
                        // The merged line's amount is recomputed from the combined quantity, e.g.
                        // 2.5 + 1.5 = 4 at price 10 with waste 0.1 gives 4 × 10 × 1.1 = 44.00.
                        oppositeHybridExtrusionDetails.Amount = Math.Round(oppositeHybridExtrusionDetails.Quantity * oppositeHybridExtrusionDetails.Price * (1 + oppositeHybridExtrusionDetails.WastePercentage), 2);
                        oppositeHybridExtrusionDetails.TotalMachiningWorkUnits += hybridExtrusionDetails.TotalMachiningWorkUnits;
                        oppositeHybridExtrusionDetails.TotalAssemblyWorkUnits += hybridExtrusionDetails.TotalAssemblyWorkUnits;
                    }

                    // REMOVE INITIAL COMPONENT
                    details.Reduce(x => x.ComponentId == oppositeHybridExtrusion.ComponentId);
                }
            }

            // Fastener lines are appended after the hybrid merge, so that merge never touches
            // them.
            List<PriceCalculationDetail> fastenerDetails = await GetFastenerPriceCalculationDetailsAsync();
            if (fastenerDetails != null)
            {
                details.AddRange(fastenerDetails);
            }

            // Only the component and fastener lines pass through the unit-system conversion;
            // extra-component lines keep their stored price and quantity.
            var calculation = new PriceCalculation
            {
                PriceCalculationDetails = RecalculatePricesByUnitSystem(details),
                ExtraComponentsPriceCalculationDetails = GetPriceCalculationDetailsForExtraComponents(),
                Date = DateTime.Now,
                CalculationSettings = _priceCalculationSettings
            };

            // Each subtotal is rounded on its own before the two are added.
            calculation.TotalMaterialWithExtraComponentsAmount = Math.Round(calculation.PriceCalculationDetails.Sum(x => x.Amount), 2) +
                                                                 Math.Round(calculation.ExtraComponentsPriceCalculationDetails.Sum(x => x.Amount), 2);

            // The markups compound: 100 with purchase markup 0.1 gives 10 and 110, then material
            // markup 0.2 on 110 gives 22 and 132.
            calculation.MaterialPurchaseMarkupAmount = Math.Round(calculation.TotalMaterialWithExtraComponentsAmount * _materialPurchaseMarkup, RoundingPrecision);
            calculation.MaterialWithPurchaseMarkupAmount = Math.Round(calculation.TotalMaterialWithExtraComponentsAmount + calculation.MaterialPurchaseMarkupAmount, RoundingPrecision);
            calculation.MaterialMarkupAmount = Math.Round(calculation.MaterialWithPurchaseMarkupAmount * _materialMarkup, RoundingPrecision);
            calculation.MaterialWithPurchaseAndMaterialMarkupAmount = Math.Round(calculation.MaterialWithPurchaseMarkupAmount + calculation.MaterialMarkupAmount, RoundingPrecision);

            // Work units are summed and rounded to whole units; the configured unit price is
            // divided by 60 before multiplying, e.g. 90 units at 30 gives 90 × 0.5 = 45.00.
            calculation.TotalMachiningTimeQuantity = Math.Round(calculation.PriceCalculationDetails.Sum(y => y.TotalMachiningWorkUnits), 0);
            calculation.TotalMachiningTimeAmount = Math.Round(calculation.TotalMachiningTimeQuantity * (_machiningWorkUnitPrice / 60), RoundingPrecision);

            calculation.TotalAssemblyTimeQuantity = Math.Round(calculation.PriceCalculationDetails.Sum(y => y.TotalAssemblyWorkUnits), 0);
            calculation.TotalAssemblTimeAmount = Math.Round(calculation.TotalAssemblyTimeQuantity * (_assemblyWorkUnitPrice / 60), RoundingPrecision);

            calculation.TotalAmountBeforeGeneralMarkup = calculation.MaterialWithPurchaseAndMaterialMarkupAmount +
                                                         calculation.TotalMachiningTimeAmount +
                                                         calculation.TotalAssemblTimeAmount +
                                                         _assemblyBasePrice + calculation.GeneralMarkupAmount;

            // The general markup is a fraction of the pre-markup total and is then added to it,
            // e.g. 200 × 0.15 = 30 for a total of 230.
            calculation.GeneralMarkupAmount = Math.Round(calculation.TotalAmountBeforeGeneralMarkup * _generalMarkup, RoundingPrecision);
            calculation.TotalPrice = Math.Round(calculation.TotalAmountBeforeGeneralMarkup + calculation.GeneralMarkupAmount, RoundingPrecision);

            return calculation;
        }

        /// <summary>
        /// Builds one line per ComponentId, Category and SubCategory, skipping abstract hardware
        /// points. Lines are ordered by category sort, subcategory sort, then code. Quantity is the
        /// sum of unit-based quantities, and the amount uses that rounded quantity with price and
        /// waste. Work units are weighted by each member's quantity. Price, code and the dimension
        /// suffix come from the group's first member only.
        /// </summary>
        private List<PriceCalculationDetail> GetPriceCalculationDetails()
        {
            List<PriceCalculationDetail> priceCalculationDetails = new();
            priceCalculationDetails.AddRange(_documentManagerService.ActiveDocument.CaseComponents
                .Where(x => x.CategoryType != Models.ComponentCategory.AbstractHardwarePoint).GroupBy(l => new { l.ComponentId, l.Category, l.SubCategory })
                .OrderBy(c => c.First().Category.Sort)
                .ThenBy(c => c.First().SubCategory.Sort)
                .ThenBy(x => x.First().Code).Select(cl => new PriceCalculationDetail()
                {
                    Code = cl.First().Code,
                    ComponentId = cl.First().ComponentId,
                    Description = cl.First().Description + GetDimensionAddition(cl.First()),
                    Quantity = Math.Round(cl.Sum(GetQuantityByCalculationUnit), RoundingPrecision),

                    Price = cl.First().Price,
                    WastePercentage = GetWastePercentage(cl.First()),

                    Amount = Math.Round(Math.Round(cl.Sum(GetQuantityByCalculationUnit), RoundingPrecision) * cl.First().Price * (1 + GetWastePercentage(cl.First())), RoundingPrecision),

                    TotalMachiningWorkUnits = Math.Round(cl.Sum(s => GetQuantityByCalculationUnit(s) * s.MachiningWorkUnits), RoundingPrecision),
                    TotalAssemblyWorkUnits = Math.Round(cl.Sum(s => GetQuantityByCalculationUnit(s) * s.AssemblyWorkUnits), RoundingPrecision),
                    QuantityUnitAbbreviation = GetQuantityUnitAbbreviation(cl.First()),

                    CalculationUnit = cl.First().CalculationUnit
                }));

            return priceCalculationDetails;
        }

        /// <summary>
        /// Counts enabled drillings per fastener code among components that carry a fastener;
        /// components whose Drillings is null or has no enabled entry are left out.
        /// </summary>
        private async Task<List<PriceCalculationDetail>> GetFastenerPriceCalculationDetailsAsync()
        {
            List<PriceCalculationDetail> fasteners = new();

            fasteners.AddRange(_documentManagerService.ActiveDocument.CaseComponents
                .Where(x => x.FastenerComponent != null)
                .Where(x => x.Drillings?.Count(y => y.Enabled) > 0)
                .GroupBy(l => l.FastenerComponent.Code)
                .Select(cl => new PriceCalculationDetail()
                {
                    Code = cl.First().FastenerComponent.Code,
                    ComponentId = cl.First().FastenerComponent.ComponentId,
                    Description = cl.First().FastenerComponent?.Description,
                    Quantity = cl.Sum(x => x.Drillings.Count(y => y.Enabled)),
                    Price = cl.First().FastenerComponent.CustomBasePrice ?? cl.First().FastenerComponent.DefaultBasePrice,
                    Amount = Math.Round(cl.Sum(x => x.Drillings.Count(y => y.Enabled)) * (cl.First().FastenerComponent.CustomBasePrice ?? cl.First().FastenerComponent.DefaultBasePrice) * (1 + GetWastePercentage(cl.First().FastenerComponent)), RoundingPrecision),
                    QuantityUnitAbbreviation = GetQuantityUnitAbbreviation(cl.First().FastenerComponent)
                }));

            List<PriceCalculationDetail> fastenerDetails = fasteners;
            // Each line's price and amount are replaced with those of the stored component fetched
            // by ComponentId, one awaited call per line; if none is found, the fastener's embedded
            // prices stay.
            foreach (PriceCalculationDetail fastener in fastenerDetails)
            {
                Models.Component component = await _componentDataService.GetAsync(fastener.ComponentId);
                if (component is not null)
                {
                    fastener.Price = component.CustomBasePrice ?? component.DefaultBasePrice;
                    fastener.Amount = Math.Round(fastener.Quantity * fastener.Price * (1 + GetWastePercentage(component)), 2);
                }
            }

            return fastenerDetails;
        }

        /// <summary>
        /// Extra components are priced as Quantity × Price with no waste percentage.
        /// </summary>
        private List<PriceCalculationDetail> GetPriceCalculationDetailsForExtraComponents()
        {
            List<PriceCalculationDetail> priceCalculationDetails = new();
            priceCalculationDetails.AddRange(_documentManagerService.ActiveDocument.AdditionalComponents.Select(cl => new PriceCalculationDetail()
            {
                Code = cl.Code,
                ComponentId = cl.ComponentId,
                Description = cl.Description,
                Quantity = cl.Quantity,
                Price = cl.Price,
                Amount = Math.Round(cl.Quantity * cl.Price, RoundingPrecision),
                QuantityUnitAbbreviation = GetQuantityUnitAbbreviation(cl.CalculationUnit)
            }));

            return priceCalculationDetails;
        }

        /// <summary>
        /// Metric returns the list untouched. Imperial converts price and quantity in place for
        /// every line whose unit is not None: Length uses length pricing and relative length, and
        /// any other unit uses the area conversions. Amount is not changed here.
        /// </summary>
        private List<PriceCalculationDetail> RecalculatePricesByUnitSystem(List<PriceCalculationDetail> details)
        {
            if (UnitSystem is UnitSystem.Metric)
            {
                return details;
            }

            foreach (PriceCalculationDetail priceDetail in details.Where(x => x.CalculationUnit != Models.ComponentCalculationUnit.None))
            {
                priceDetail.Price = priceDetail.CalculationUnit is Models.ComponentCalculationUnit.Length
                    ? UnitSets.LengthPricing.ToImperial(priceDetail.Price)
                    : UnitSets.AreaPricing.ToImperial(priceDetail.Price);
                priceDetail.Price = Math.Round(priceDetail.Price, 2);

                priceDetail.Quantity = priceDetail.CalculationUnit is Models.ComponentCalculationUnit.Length
                    ? UnitSets.RelativeLength.LengthBased.ToImperial(priceDetail.Quantity)
                    : UnitSets.Area.ToImperial(priceDetail.Quantity);
                priceDetail.Quantity = Math.Round(priceDetail.Quantity, 2);
            }

            return details;
        }

        /// <summary>
        /// Positional deconstruction: the order of these eight targets must match the order of the
        /// settings type's Deconstruct outputs.
        /// </summary>
        private void ReadPriceCalculationSettings()
        {
            (_assemblyBasePrice, _wastePercentageCalculationUnitLength, _wastePercentageCalculationUnitSurface, _machiningWorkUnitPrice, _assemblyWorkUnitPrice,
                _materialPurchaseMarkup, _materialMarkup, _generalMarkup) = _priceCalculationSettings;
        }

        /// <summary>
        /// Drives the event path: stops when the components fail IsNotUsable, keeps only the total
        /// of the full breakdown, then recomputes the weight before raising TagChanged.
        /// </summary>
        private async Task Calculate(IEnumerable<Models.CaseComponent> caseComponents)
        {
            if (caseComponents.IsNotUsable())
            {
                return;
            }

            _price = (await GetPriceCalculationAsync(caseComponents)).TotalPrice;

            CalculateWeight();

            RaisePriceTagChanged();
        }

        /// <summary>
        /// With no active document the previous weight is kept. Otherwise, case components,
        /// abstract hardware points included, contribute quantity × weight, and additional
        /// components contribute Quantity × Weight.
        /// </summary>
        private void CalculateWeight()
        {
            IDocument activeDocument = _documentManagerService.ActiveDocument;
            if (activeDocument is null)
            {
                return;
            }

            _weight = activeDocument.CaseComponents.Sum(x => GetQuantityByCalculationUnit(x) * x.Weight);
            _weight += activeDocument.AdditionalComponents.Sum(x => x.Quantity * x.Weight);
        }

        /// <summary>
        /// Length uses Size.X / 1000 (2500 gives 2.5), and Area multiplies both axes (600 by 400
        /// gives 0.6 × 0.4 = 0.24). Any other unit counts as one piece.
        /// </summary>
        private double GetQuantityByCalculationUnit(Models.CaseComponent caseComponent)
        {
            return caseComponent.CalculationUnit switch
            {
                Models.ComponentCalculationUnit.Length => caseComponent.Size.X / DimensionFactor,
                Models.ComponentCalculationUnit.Area => caseComponent.Size.X / DimensionFactor * (caseComponent.Size.Y / DimensionFactor),
                _ => 1,
            };
        }

        private double GetPriceByCalculationFactorAndUnits(Models.CaseComponent caseComponent)
        {
            double price = caseComponent.Price;

            if (UnitSystem is UnitSystem.Imperial)
            {
                if (caseComponent.CalculationUnit is Models.ComponentCalculationUnit.Area)
                {
                    price = UnitSets.Area.ToMetric(price);
                }

                if (caseComponent.CalculationUnit is Models.ComponentCalculationUnit.Length)
                {
                    price = UnitSets.Length.ToMetric(price);
                }
            }

            return price;
        }

        /// <summary>
        /// Returns a fraction used as (1 + waste); units other than Length and Area carry no waste.
        /// </summary>
        private double GetWastePercentage(Models.Component caseComponent)
        {
            return caseComponent.CalculationUnit switch
            {
                Models.ComponentCalculationUnit.Length => _wastePercentageCalculationUnitLength,
                Models.ComponentCalculationUnit.Area => _wastePercentageCalculationUnitSurface,
                _ => 0D,
            };
        }

        private void RaisePriceTagChanged()
        {
            // Subscribers receive the cached price and weight from the latest Calculate run.
            TagChanged?.Invoke(
                this,
                new PriceTagChangedEventArgs(_price, _weight));
        }

        /// <summary>
        /// Maps a component's calculation unit to the abbreviation of the current unit system,
        /// falling back to the amount unit.
        /// </summary>
        private string GetQuantityUnitAbbreviation(Models.Component component)
        {
            return component.CalculationUnit switch
            {
                Models.ComponentCalculationUnit.Length => UnitSets.RelativeLength.LengthBased.GetAbbreviation(UnitSystem),
                Models.ComponentCalculationUnit.Area => UnitSets.Area.GetAbbreviation(UnitSystem),
                _ => UnitSets.Amount.GetAbbreviation(UnitSystem),
            };
        }

        /// <summary>
        /// Same mapping as the component overload, used where only the calculation unit is
        /// available, as for additional components.
        /// </summary>
        private string GetQuantityUnitAbbreviation(Models.ComponentCalculationUnit calculationUnit)
        {
            return calculationUnit switch
            {
                Models.ComponentCalculationUnit.Length => UnitSets.RelativeLength.LengthBased.GetAbbreviation(UnitSystem),
                Models.ComponentCalculationUnit.Area => UnitSets.Area.GetAbbreviation(UnitSystem),
                _ => UnitSets.Amount.GetAbbreviation(UnitSystem),
            };
        }

        /// <summary>
        /// Only linear and panel operations get a suffix such as " X x Y x Z" followed by the
        /// length unit, formatted in the current unit system.
        /// </summary>
        private string GetDimensionAddition(Models.CaseComponent caseComponent)
        {
            switch (caseComponent.Operation3D)
            {
                case Models.Operation3D.CreateLinear or Models.Operation3D.CreatePanel:
                    return $" {caseComponent.Size.X.AsStringInUnitSystem(UnitSystem)} x {caseComponent.Size.Y.AsStringInUnitSystem(UnitSystem)} x {caseComponent.Size.Z.AsStringInUnitSystem(UnitSystem)} {UnitSets.Length.GetAbbreviation(UnitSystem)}";
                default:
                    return string.Empty;
            }
        }
    }
}
