/*
 * Builds the tooltip text for a model entity: its part code, its description and a size string
 * taken from the entity's case component. SetTooltip sets all three read-only properties through
 * SetProperty, which receives each property's name. Dimensions is left null for components
 * calculated per each.
 */
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Models;
using devDept.Eyeshot.Entities;
using System;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.ViewModels;

public class PartInfoTooltipViewModel : ViewModelBase
{
    private string? _dimensions;
    private string? _partCode;
    private string? _description;
    private readonly IUnit _lengthUnit = UnitSets.Length;

    public PartInfoTooltipViewModel()
    {
    }

    public string? PartCode => _partCode;
    public string? PartDescription => _description;
    public string? Dimensions => _dimensions;

    public void SetTooltip(Entity? entity, UnitSystem unitSystem)
    {
        // Only components calculated per EACH get no size string.
        var dimensions = entity.CaseComponent().CalculationUnit == ComponentCalculationUnit.EACH ? null : GetFormattedDimensions(entity, unitSystem);
        SetProperty(ref _dimensions, dimensions, nameof(Dimensions));
        SetProperty(ref _partCode, entity.Code(), nameof(PartCode));
        SetProperty(ref _description, entity.CaseComponent().Description, nameof(PartDescription));
    }

    private string GetFormattedDimensions(Entity entity, UnitSystem unitSystem)
    {
        var caseComponent = entity.CaseComponent();
        string x, y;
        // In Standard units, the length unit converts the stored metric size and renders it as
        // fractions.
        if (unitSystem == UnitSystem.Standard)
        {
            x = _lengthUnit.FromMetric(caseComponent.Size.X, unitSystem).ToFractions(4);
            y = _lengthUnit.FromMetric(caseComponent.Size.Y, unitSystem).ToFractions(4);
        }
        else
        {
            // Other unit systems use the stored size, rounded to one decimal with ToEven midpoint
            // rounding.
            x = caseComponent.Size.X.Round(1, MidpointRounding.ToEven).ToString();
            y = caseComponent.Size.Y.Round(1, MidpointRounding.ToEven).ToString();
        }

        // Square-foot components show X by Y; all other calculation units show only X.
        if (caseComponent.CalculationUnit != ComponentCalculationUnit.SQUARE_FOOT)
        {
            return $"{x} {_lengthUnit.GetAbbreviation(unitSystem)}";
        }
        else
        {
            return $"{x} x {y} {_lengthUnit.GetAbbreviation(unitSystem)}";
        }
    }
}
