/*
 * Builds a merged cutting list from the model's entities, skipping any entity that already has a
 * cutted result. CreateFromEntities runs one pass per subcategory plus an edge-extrusion pass, and
 * each pass produces its own collection. It folds them in order into the first through AddRange,
 * so identical pieces across passes become one item with a summed Amount and combined views.
 */
namespace MILAVEX.CaseDesigner.Core.EyeShot;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using MILAVEX.CaseDesigner.Models;

public record ExtrusionCuttingCombinations
{
    public ExtrusionCuttingCombinations()
    {
        Items = new HashSet<ExtrusionCuttingCombination>();
    }

    public HashSet<ExtrusionCuttingCombination> Items { get; private set; }
    
    /// <summary>
    /// Works only on its arguments: it returns a new collection and leaves the instance it is
    /// called on unchanged.
    /// </summary>
    public ExtrusionCuttingCombinations CreateFromEntities(devDept.Eyeshot.EntityList modelEntities, string mainExtrusionComponentId)
    {
        var combinations = CreateForSubCategory(modelEntities, ComponentSubCategory.P_mainExtrusion);
        combinations.AddRange(CreateForSubCategory(modelEntities, ComponentSubCategory.B_ClosedCaseMainBaseExtrusion));
        combinations.AddRange(CreateForEdgeExtrusions(modelEntities, mainExtrusionComponentId));
        combinations.AddRange(
            CreateForSubCategory(modelEntities, ComponentSubCategory.Q_extrusionCap));
        combinations.AddRange(
            CreateForSubCategory(modelEntities, ComponentSubCategory.CasterPlateConstruction));

        return combinations;
    }

    private static ExtrusionCuttingCombinations CreateForSubCategory(
        EntityList modelEntities, ComponentSubCategory componentSubCategory)
    {
        var combinations = new ExtrusionCuttingCombinations();
        var extrusionEntities = modelEntities.BySubCategory(componentSubCategory)
            .Where(e => !modelEntities.HasCuttedResult(e.Id()))
            .ToList();

        foreach (var extrusion in extrusionEntities)
            combinations.AddOrIncreaseCombination(ExtrusionCuttingCombination.Create(extrusion.CaseComponent(), null));
           

        return combinations;
    }
    private static ExtrusionCuttingCombinations CreateForEdgeExtrusions(EntityList modelEntities, string mainExtrusionComponentId)
    {
        var combinations = new ExtrusionCuttingCombinations();
        if (mainExtrusionComponentId.IsNotUsable())
            return combinations;

        // The candidates a main-component entity may pair with are the edge and inner-panel
        // entities of every other component.
        var oppositeToMainEdgeExtrusionEntities = modelEntities.BySubCategories([
               ComponentSubCategory.mainExtrusionEdge,
               ComponentSubCategory.C_innerPanelConstruction])
                   .Where(e => e.ComponentId() != mainExtrusionComponentId)
                   .Where(e => !modelEntities.HasCuttedResult(e.Id()))
                   .ToList();

        var extrusions = modelEntities
            .BySubCategories([
               ComponentSubCategory.mainExtrusionEdge,
               ComponentSubCategory.C_innerPanelConstruction])
            .Where(e => e.ComponentId() == mainExtrusionComponentId)
            .Where(e => !modelEntities.HasCuttedResult(e.Id()))
            .ToList();

        // A main entity takes the first candidate with the same view orientation, the same
        // component Size.X and overlapping boxes; with none it is listed alone.
        foreach (var extrusion in extrusions)
        {
            var oppositeEdgeExtrusion = oppositeToMainEdgeExtrusionEntities.
                FirstOrDefault(x => x.ViewOrientation() == extrusion.ViewOrientation() &&
                    x.CaseComponent().Size.X == extrusion.CaseComponent().Size.X &&
                    devDept.Geometry.Utility.DoOverlap(extrusion.BoxMin, extrusion.BoxMax, x.BoxMin, x.BoxMax));

            combinations.AddOrIncreaseCombination(
                ExtrusionCuttingCombination.Create(extrusion.CaseComponent(), oppositeEdgeExtrusion?.CaseComponent()));

            // Reduce is keyed on the paired candidate's Id; whatever remains in the candidate list
            // is listed below without an opposite.
            if (oppositeEdgeExtrusion is not null)
                oppositeToMainEdgeExtrusionEntities.Reduce(x => x.Id() == oppositeEdgeExtrusion.Id());
        }
        foreach (var extrusion in oppositeToMainEdgeExtrusionEntities)
        {
            combinations.AddOrIncreaseCombination(ExtrusionCuttingCombination.Create(extrusion.CaseComponent(), null));
        }

        return combinations;
    }

    /// <summary>
    /// Matches by IsEqual with a linear search rather than the set's own lookup, which for a record
    /// would compare every field, Amount and views included. For example, two equal pieces from Top
    /// and Front give one item with Amount 2 and both view names.
    /// </summary>
    private void AddOrIncreaseCombination(ExtrusionCuttingCombination combination)
    {
        var current = Items.FirstOrDefault(x => x.IsEqual(combination));

        if (current is not null)
        {
            current.IncreaseAmount(combination.Amount);
            current.UpdateViews(combination.ViewsString);
        }
        else
        {
            Items.Add(combination);
        }
    }

    /// <summary>
    /// Amounts add rather than count once: an incoming item with Amount 3 matched to one with
    /// Amount 2 leaves 5.
    /// </summary>
    private void AddRange(ExtrusionCuttingCombinations combinations)
    {
        foreach (var combination in combinations.Items)
            AddOrIncreaseCombination(combination);
    }
}
