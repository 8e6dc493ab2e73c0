namespace MILAVEX.CaseDesigner.Models;

/// <summary>
/// Represents all properties/associations that are exported in the Component/Case export.
/// </summary>
public record ExportableComponent
{
	public required string Code { get; init; }

	public required string Description { get; init; }

	public double? Price { get; init; }

	public double? PriceSurcharge { get; init; }

	public double? MachiningTime { get; init; }

	public double? AssemblyTime { get; init; }

	public bool? ShowInSelectionLists { get; init; }

	public string? RoutingLayer { get; init; }
	public string? ToolShapeLayer { get; init; }

	public string? DrillingLayer { get; init; }
	public bool? ExecuteDrillings { get; init; }


	public string? FastenerCode { get; set; }
	public required string ComponentId { get; init; }

	/// <summary>
	/// Some routing logic or model's are assigned to all components - so it makes no sense to include a case with redundant
	/// information. Checks if the case has a difference from the default.
	/// </summary>
	/// <returns>True if no property differs from the default.</returns>
	public bool DoesNotContainChanges() => Price is null &&
											PriceSurcharge is null or 0 &&
											MachiningTime is null or 0 &&
											AssemblyTime is null or 0 &&
											ShowInSelectionLists is null or true &&
											RoutingLayer is null && ToolShapeLayer is null && DrillingLayer is null &&
											FastenerCode is null &&
											ExecuteDrillings is null or true;
}
