/*
 * Builds the data a report binds to from the active document and a unit system chosen at
 * construction. The unit abbreviations and the document name are fixed in the constructor. The
 * hardware, extrusion, panel and padding lists are recomputed by LINQ on every read, grouping
 * components by id and size and counting matches. The caller assigns the snapshot images, DXF
 * panel snapshots, extrusion cutting details and price calculation afterwards. The image and price
 * getters read these directly, so they must be assigned before those getters run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Core;

public class DocumentReport
{
    /// <summary>
    /// Absolute tolerance for comparing sizes: values that differ by less than 0.00001 count as
    /// equal, so 500.000001 and 500.000004 match.
    /// </summary>
    private const double DoubleConsideredEqualToleranceValue = 0.00001;
    private readonly MILAVEX.CaseDesigner.Core.IDocument _activeDocument;
    /// <summary>
    /// Fixed for the report's lifetime, and every size string below is produced in it.
    /// </summary>
    private readonly MILAVEX.CaseDesigner.Core.Units.UnitSystem _unitSystem;
    /// <summary>
    /// Null until DxfSnapshots is assigned.
    /// </summary>
    private IEnumerable<PanelSnapshot> _dxfSnapshots;
    private IEnumerable<ExtrusionCuttingDetail> _extrusionSnapshots = Array.Empty<ExtrusionCuttingDetail>();

    public DocumentReport(
        MILAVEX.CaseDesigner.Core.IDocument activeDocument,
        MILAVEX.CaseDesigner.Core.Units.UnitSystem unitSystem
    )
    {
        _activeDocument = activeDocument;
        _unitSystem = unitSystem;
        DimensionAbbreviation =
            MILAVEX.CaseDesigner.Core.Units.UnitSets.Length.GetAbbreviation(unitSystem);
        LengthAbbreviation =
            MILAVEX.CaseDesigner.Core.Units.UnitSets.RelativeLength.LengthBased.GetAbbreviation(
                unitSystem);
        AreaAbbreviation = MILAVEX.CaseDesigner.Core.Units.UnitSets.Area.GetAbbreviation(
            unitSystem);
        AmountAbbreviation =
            MILAVEX.CaseDesigner.Core.Units.UnitSets.Amount.GetAbbreviation(unitSystem);
        DurationAbbreviation =
            MILAVEX.CaseDesigner.Core.Units.UnitSets.Duration.GetAbbreviation(unitSystem);

        // Documents that have never been saved show "-" instead of a name.
        DocumentName = activeDocument.IsNew ? "-" : activeDocument.Name;
    }

    public string TemplateName => _activeDocument.Template.Name;
    public string TemplateDescription => _activeDocument.Template.Description;
    public string DocumentName { get; }
    public string DimensionAbbreviation { get; }
    public string LengthAbbreviation { get; }
    public string AreaAbbreviation { get; }
    public string AmountAbbreviation { get; }
    public string DurationAbbreviation { get; }
    /// <summary>
    /// Keyed by view, and each *SnapShot getter below indexes it, so it needs an entry for every
    /// view those getters read.
    /// </summary>
    public Dictionary<CaseView, byte[]> Snapshots { get; set; }

    /// <summary>
    /// One row per distinct ComponentId, keeping the first component seen and excluding the panel,
    /// extrusion, padding and MetalePannel categories. Amount counts every component with that id,
    /// so three components sharing an id give Amount 3 and AmountAbbreviation "3 " followed by the
    /// unit abbreviation.
    /// </summary>
    public IEnumerable<DocumentReportHardware> Hardware =>
        _activeDocument.CaseComponents
            .DistinctBy(x => x.ComponentId!)
            .Where(x => x.CategoryType is not (ComponentCategory.Panel or ComponentCategory.Extrusion or ComponentCategory.Padding or ComponentCategory.MetalePannel))
            .OrderBy(c => c.Code)
            .Select(g =>
                new DocumentReportHardware
                {
                    CaseComponent = g, Description = g.Description + GetDimensionAddition(g),
                    Amount = _activeDocument.CaseComponents.Count(x =>
                        x.ComponentId == g.ComponentId),
                    AmountAbbreviation =
                        $"{_activeDocument.CaseComponents.Count(x => x.ComponentId == g.ComponentId)} {AmountAbbreviation}"
                }
            );

    /// <summary>
    /// Skips extrusions that IsExtrusionCutted reports as cut and groups the rest by ComponentId
    /// and length. Each group is counted with the same filter, so two uncut pieces of one extrusion
    /// at 1200 and one at 800 give two rows, with Amount 2 and Amount 1.
    /// </summary>
    public IEnumerable<DocumentReportHardware> Extrusions =>
        _activeDocument.CaseComponents
            .Where(x => x.CategoryType == ComponentCategory.Extrusion && !IsExtrusionCutted(x.UniqueReference))
            .Aggregate(new List<CaseComponent>(), (list, m) => KeepFirstOfEach(list, m, HasSameLength))
            .OrderBy(c => c.Code)
            .Select(g =>
                new DocumentReportHardware
                {
                    CaseComponent = g,
                    Dimension = GetDimensionByCalculationFactorAndUnitSystem(g),
                    Amount = _activeDocument.CaseComponents.Count(x =>
                        HasSameLength(x, g) && !IsExtrusionCutted(x.UniqueReference))
                }
            );

    /// <summary>
    /// Groups panels by ComponentId, length and width within the tolerance, and Amount counts the
    /// components that match the row's size.
    /// </summary>
    public IEnumerable<DocumentReportHardware> Panels =>
        _activeDocument.CaseComponents
            .Where(x => x.CategoryType == ComponentCategory.Panel)
            .Aggregate(new List<CaseComponent>(), (list, m) => KeepFirstOfEach(list, m, HasSameSize))
            .OrderBy(c => c.Code)
            .Select(g =>
                new DocumentReportHardware
                {
                    CaseComponent = g,
                    Dimension = GetDimensionByCalculationFactorAndUnitSystem(g),
                    Amount = _activeDocument.CaseComponents.Count(x =>
                        HasSameSize(x, g))
                }
            );

    
    /// <summary>
    /// Uses the same grouping and counting as Panels, applied to padding components.
    /// </summary>
    public IEnumerable<DocumentReportHardware> Padding =>
        _activeDocument.CaseComponents
            .Where(x => x.CategoryType == ComponentCategory.Padding)
            .Aggregate(new List<CaseComponent>(), (list, m) => KeepFirstOfEach(list, m, HasSameSize))
            .OrderBy(c => c.Code)
            .Select(g =>
                new DocumentReportHardware
                {
                    CaseComponent = g,
                    Dimension = GetDimensionByCalculationFactorAndUnitSystem(g),
                    Amount = _activeDocument.CaseComponents.Count(x =>
                        HasSameSize(x, g))
                }
    );

    /// <summary>
    /// Same component and length within DoubleConsideredEqualToleranceValue, so lengths that differ
    /// only by rounding count as one.
    /// </summary>
    private static bool HasSameLength(CaseComponent a, CaseComponent b) =>
        a.ComponentId == b.ComponentId && Math.Abs(a.Size.X - b.Size.X) < DoubleConsideredEqualToleranceValue;

    /// <summary>
    /// Extends HasSameLength with width. Z is not compared, so pieces that differ only in Z share a
    /// row.
    /// </summary>
    private static bool HasSameSize(CaseComponent a, CaseComponent b) =>
        HasSameLength(a, b) && Math.Abs(a.Size.Y - b.Size.Y) < DoubleConsideredEqualToleranceValue;

    /// <summary>
    /// Adds the component unless one the comparison holds equal is already listed, so each row is
    /// the first of its group.
    /// </summary>
    private static List<CaseComponent> KeepFirstOfEach(List<CaseComponent> list, CaseComponent component, Func<CaseComponent, CaseComponent, bool> isSame)
    {
        if (!list.Any(g => isSame(g, component))) list.Add(component);
        return list;
    }

    /// <summary>
    /// Each getter throws if Snapshots is null or lacks that view.
    /// </summary>
    public byte[] FrontSnapShot => Snapshots[CaseView.Front];
    public byte[] BackSnapShot => Snapshots[CaseView.Back];
    public byte[] LeftSnapShot => Snapshots[CaseView.Left];
    public byte[] RightSnapShot => Snapshots[CaseView.Right];
    public byte[] TopSnapShot => Snapshots[CaseView.Top];
    public byte[] BottomSnapShot => Snapshots[CaseView.Bottom];
    public byte[] TrimetricSnapShot => Snapshots[CaseView.Trimetric];

    public IEnumerable<PanelSnapshot> DxfSnapshots
    {
        get => _dxfSnapshots;

        // Converts each snapshot in place before storing the sequence. Size goes from metric into
        // the report's unit system, and SizeX, SizeY and SizeZ receive display strings. Size must
        // be non-null on every item, since Size.Value throws otherwise. The converted values
        // remain only if enumerating the stored sequence later yields the same objects.
        set
        {
            foreach (var snapShot in value)
            {
                snapShot.Size = snapShot.Size.Value.FromMetric(_unitSystem);
                snapShot.SizeX = snapShot.Size.Value.X.AsStringInUnitSystem(_unitSystem);
                snapShot.SizeY = snapShot.Size.Value.Y.AsStringInUnitSystem(_unitSystem);
                snapShot.SizeZ = snapShot.Size.Value.Z.AsStringInUnitSystem(_unitSystem);
            }

            _dxfSnapshots = value;
        }
    }

    /// <summary>
    /// Defaults to an empty array, so readers get an empty sequence until a caller assigns one.
    /// </summary>
    public IEnumerable<ExtrusionCuttingDetail> ExtrusionCuttingDetails
    {
        get => _extrusionSnapshots;
        set => _extrusionSnapshots = value;
    }

    public byte[] FoldedCubeSnapshot { get; set; }
    public PriceCalculation PriceCalculation { get; set; }
    /// <summary>
    /// Throws if PriceCalculation has not been assigned.
    /// </summary>
    public IEnumerable<PriceCalculationDetail> PriceCalculationDetails => PriceCalculation.PriceCalculationDetails;

    public IEnumerable<PriceCalculationDetail> ExtraComponentsPriceCalculationDetails =>
        PriceCalculation.ExtraComponentsPriceCalculationDetails;

    /// <summary>
    /// Only cutout and louver components get " X xY xZ" plus the length abbreviation appended to
    /// their description. All other components get an empty string.
    /// </summary>
    private string GetDimensionAddition(CaseComponent caseComponent) =>
        caseComponent.Operation3D is Operation3D.Cutout or Operation3D.Louver
            ? $" {caseComponent.Size.X.AsStringInUnitSystem(_unitSystem)} x{caseComponent.Size.Y.AsStringInUnitSystem(_unitSystem)} x{caseComponent.Size.Z.AsStringInUnitSystem(_unitSystem)} {UnitSets.Length.GetAbbreviation(_unitSystem)}"
            : string.Empty;

    /// <summary>
    /// Counts components whose UniqueReference contains the given name, the component itself
    /// included, so any match from another component marks it as cut. Because this is substring
    /// matching, a reference contained in a longer one also counts as a match.
    /// </summary>
    private bool IsExtrusionCutted(string entityName)
    {
       return _activeDocument.CaseComponents.Where(x=> x.UniqueReference.Contains(entityName)).Count()>1;
    }

    /// <summary>
    /// Builds the Dimension text for extrusion, panel and padding rows. Linear-meter items show the
    /// length only, and all others show length x width.
    /// </summary>
    private string GetDimensionByCalculationFactorAndUnitSystem(CaseComponent caseComponent)
    {
        var l = Math.Round(caseComponent.Size.X, 1);
        var w = Math.Round(caseComponent.Size.Y, 1);

        // The metric branch formats Size.X and Size.Y as stored, without the one-decimal rounding.
        if (_unitSystem == UnitSystem.Metric)
        {
            return caseComponent.CalculationUnit != ComponentCalculationUnit.LinearMeter
                ? $"{caseComponent.Size.X} x {caseComponent.Size.Y}"
                : caseComponent.Size.X.ToString();
        }

        // The imperial branch converts the values rounded to one decimal, so 1200.04 becomes
        // 1200.0 before conversion, and prints them with ToFractions(4).
        l = UnitSets.Length.ToImperial(l);
        w = UnitSets.Length.ToImperial(w);

        return caseComponent.CalculationUnit != ComponentCalculationUnit.LinearMeter
            ? $"{l.ToFractions(4)} x {w.ToFractions(4)}"
            : $"{l.ToFractions(4)}";
    }
}

/// <summary>
/// One report row. Hardware rows fill Description and AmountAbbreviation, while the other lists
/// fill Dimension instead.
/// </summary>
public class DocumentReportHardware
{
    public CaseComponent CaseComponent { get; set; }
    public string Description { get; set; }
    public string Dimension { get; set; }
    public int Amount { get; set; }
    public string AmountAbbreviation { get; set; }
}

/// <summary>
/// Pairs a titled snapshot image with a size.
/// </summary>
public class DocumentReportSnapShot
{
    public string Title { get; set; }
    public byte[] Snapshot { get; set; }
    public Size Dimension { get; set; }
}
