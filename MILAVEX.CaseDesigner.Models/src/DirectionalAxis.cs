using MILAVEX.CaseDesigner.Common;

namespace MILAVEX.CaseDesigner.Models;

/// <summary>
///     Represents a direction along an axis
/// </summary>
public record struct DirectionalAxis : IEquatable<DirectionalAxis>
{
	/// <summary>
	///     Create a new direction along an axis
	/// </summary>
	/// <param name="Axis">Axis of direction</param>
	/// <param name="Direction">Direction along the axis</param>
	public DirectionalAxis(Axis Axis, Direction Direction)
	{
		// Parameters share the property names, so "this." is required to assign the properties
		// instead of the parameters.
		this.Axis = Axis;
		this.Direction = Direction;
	}

	/// <summary>
	///     Axis of direction
	/// </summary>
	public Axis Axis { get; set; }

	/// <summary>
	///     Direction along the axis
	/// </summary>
	public Direction Direction { get; set; }

	/// <inheritdoc />
	public override string ToString()
	{
		// Only Up maps to "+", so any Direction value other than Up prints as "-", e.g. Axis Z
		// with Down gives "Z-".
		return $"{Axis}{(Direction == Direction.Up ? "+" : "-")}";
	}

	/// <summary>
	///     Deconstructs into axis and direction
	/// </summary>
	/// <param name="Axis">Axis of direction</param>
	/// <param name="Direction">Direction along the axis</param>
	public readonly void Deconstruct(out Axis Axis, out Direction Direction)
	{
		Axis = this.Axis;
		Direction = this.Direction;
	}

}
