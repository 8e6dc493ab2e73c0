using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.EyeShot;

/// <summary>
/// Sub-categories named by their role; each is a ComponentSubCategory value.
/// </summary>
public static class SpecialComponentSubCategory
{
    public const ComponentSubCategory WallBrace = ComponentSubCategory.Brace;
}
