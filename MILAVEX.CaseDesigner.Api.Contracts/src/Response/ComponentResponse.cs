/*
 * Returns a component as stored. It mirrors UpdateComponent's fields and adds values the request
 * does not carry: LastModifiedStamp, Replacements, UnitFactor and FastenerCode. As in the request,
 * optional links are nullable ids, and list-like data such as Tags, CustomerIds, Drillings and
 * SalesRegions are plain strings.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class ComponentResponse
{
    public string Code { get; init; } = "";
    public int Id { get; init; }
    /// <summary>
    /// ComponentId and FastenerComponentId both default to a dash, so an unset id reads as "-"
    /// rather than as empty.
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
    public long LastModifiedStamp { get; init; }
    public bool Active { get; init; }
    public string? Replacements { get; init; }
    public int? MaxAllowed { get; init; }
    public string? Tags { get; init; }
    public string? CustomerIds { get; init; }
    public string? ToolShapes { get; init; }
    public string? Drillings { get; init; }
    public string? ParentSnapPoint { get; init; }
    public double UnitFactor { get; init; }
    public string? Url { get; init; }
    public string? AllowedParents { get; init; }

    // fastener companion section
    public string Size { get; init; } = "";
    /// <summary>
    /// FastenerCode is nullable but FastenerComponentId is not, so an unset fastener gives a null
    /// code and a dash id.
    /// </summary>
    public string? FastenerCode { get; init; }
    public string FastenerComponentId { get; init; } = "-";
    public double DefaultMachiningTime { get; init; }
    public double DefaultAssemblyTime { get; init; }
    public bool DefaultExecuteDrillings { get; init; }

    public string? SalesRegions { get; init; }
}
