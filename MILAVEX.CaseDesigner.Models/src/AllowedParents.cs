/*
 * Lists the categories, subcategories and component ids a component may attach to; a match on any
 * one entry is enough.
 */
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Models;

public class AllowedParents
{
    public List<ComponentCategory> Categories { get; set; } = [];
    public List<ComponentSubCategory> SubCategories { get; set; } = [];

    public List<string> ComponentIds { get; set; } = [];

    public AllowedParents()
    {
    }

    public AllowedParents(params ComponentCategory[] categories)
    {
        Categories = [.. categories];
    }
    public AllowedParents(params ComponentSubCategory[] subCategories)
    {
        SubCategories = [.. subCategories];
    }

    /// <summary>
    /// Permits panels and extrusions by category only.
    /// </summary>
    public static AllowedParents Default() => new()
    {
        Categories =
        [
            ComponentCategory.Panels,
            ComponentCategory.Extrusions
        ]
    };

    /// <summary>
    /// Left out of JSON because it is computed; true when either angle subcategory is listed.
    /// </summary>
    [JsonIgnore]
    public bool OnlyAngleExtrusions => SubCategories.Contains(ComponentSubCategory.AngleExtrusion) |
                                       SubCategories.Contains(ComponentSubCategory.DoubleAngleExtrusion);

    /// <summary>
    /// Looks only at SubCategories and ignores Categories and ComponentIds.
    /// </summary>
    public bool IsAllowedFor(ComponentSubCategory subCategory) =>
        SubCategories.Any(x => x == subCategory);

    /// <summary>
    /// Passes if the component's subcategory, category or id appears in its list; empty lists match
    /// nothing.
    /// </summary>
    public bool IsAllowedFor(CaseComponent cc) =>
        SubCategories.Any(x => x == cc.SubCategoryType) ||
        Categories.Any(x => x == cc.CategoryType) ||
        ComponentIds.Any(x => x == cc.ComponentId);
}
