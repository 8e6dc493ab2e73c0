using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Models;


/// <summary>
/// Optional values to set on a components class instance after its created that will override its initialized values.
/// Used to override properties that are stored on the model class in the database and not in the AddedComponents dictionary,
/// such as price, machining time and logic flow overrides.
/// </summary>
public class ComponentPropertyOverrides
{
	public string? ComponentCode { get; set; }

	public string? ComponentDescription { get; set; }

	public string? ComponentId { get; set; }

	/// <summary>
	/// BasePrice and the other init-only values can only be set in an object initializer, while the
	/// code, layer and drilling fields stay settable afterwards.
	/// </summary>
	public double? BasePrice { get; init; }

	public double? BasePriceSurcharge { get; init; }

	public double? MachiningTime { get; init; }

	public double? AssemblyTime { get; init; }

	/// <summary>
	/// This defaults to null like the other values, so AnyValuesSet on a new instance returns false
	/// unless the caller sets it explicitly.
	/// </summary>
	public bool? ShowInSelectionLists { get; init; }

	public ToolShape? ToolShape { get; set; }

	public List<Drilling>? Drillings { get; set; }

	public ParentSnapping? ParentSnapping { get; set; }

	public string? RoutingLayer { get; set; }

	public string? ToolShapeLayer { get; set; }

	public string? DrillingLayer { get; set; }

	public bool? ExecuteDrillings { get; set; }

	public int? FastenerId { get; set; }

	public string? FastenerCode { get; set; }

	public string? Keywords { get; set; }

	/// <summary>
	/// Indicates whether any values have been set.
	/// </summary>
	/// <returns></returns>
	public bool AnyValuesSet()
		=> new object?[] {
			ComponentCode, ComponentDescription, BasePrice, BasePriceSurcharge, MachiningTime, AssemblyTime, ShowInSelectionLists, ToolShape,
			Drillings, ParentSnapping, RoutingLayer, ToolShapeLayer, DrillingLayer, ExecuteDrillings, FastenerCode, Keywords,
		}
		.Any(p => p != null);
}
