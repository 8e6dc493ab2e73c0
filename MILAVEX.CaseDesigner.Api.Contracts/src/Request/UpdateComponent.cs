/*
 * Carries an editable component record that has no validation attributes, so every field arrives
 * as sent or at its default. Nullable ids mark optional links to a category, subcategory,
 * thumbnail and 3D asset. Fields such as Tags, CustomerIds, Drillings and AllowedParents are plain
 * strings whose format the contract leaves open. Unlike ComponentResponse, it has no
 * LastModifiedStamp, Replacements, UnitFactor or FastenerCode.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Request;

public class UpdateComponent
{
    public int Id { get; init; }

    public string Code { get; init; } = string.Empty;

    public string Size { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to a dash rather than an empty string, which matches ComponentResponse.
    /// </summary>
    public string ComponentId { get; init; } = "-";

    public string? Description { get; init; }

    public double Weight { get; init; }

    public int CalculationUnit { get; init; }

    public int Operation3D { get; init; }

    public string? AdditionalProperties { get; init; }

    public int? CategoryId { get; init; }

    public int? SubCategoryId { get; init; }

    public int? ThumbId { get; init; }

    public int? Asset3DId { get; init; }

    public bool Movable { get; init; }

    public bool Deletable { get; init; }

    public bool Rotatable { get; init; }

    public double DefaultBasePrice { get; init; }

    /// <summary>
    /// An omitted boolean such as Active, Movable, Deletable or Rotatable reads as false and cannot
    /// be told apart from an explicit false.
    /// </summary>
    public bool Active { get; init; }

    /// <summary>
    /// A null MaxAllowed can be told apart from zero, which the non-nullable numeric fields cannot
    /// do.
    /// </summary>
    public int? MaxAllowed { get; init; }

    public string? Tags { get; init; }

    public string? CustomerIds { get; init; }

    public string? ToolShapes { get; init; }

    public string? Drillings { get; init; }
    
    public string? ParentSnapPoint { get; init; }

    public string? Url { get; init; }

    public string? AllowedParents { get; init; }

    // fastener companion section
    public double DefaultMachiningTime { get; init; }

    public double DefaultAssemblyTime { get; init; }

    public bool DefaultExecuteDrillings { get; init; }

    public string? SalesRegions { get; init; }

    public string? FastenerComponentId { get; init; }
}
