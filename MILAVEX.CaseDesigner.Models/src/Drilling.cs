using Prism.Mvvm;
using MILAVEX.CaseDesigner.Common;

namespace MILAVEX.CaseDesigner.Models;

/// <summary>
///     Represents a circular hole at a location with a diameter to be drilled at a component
/// </summary>
public sealed class Drilling : BindableBase, IEquatable<Drilling>, ICloneable
{
	/// <summary>
	///     Default diameter
	/// </summary>
	private const double DefaultDrillingDiameter = 5.5;

	/// <summary>
	///     Holds the value for <see cref="Diameter" />
	/// </summary>
	private double _diameter;

	/// <summary>
	///     Holds the value for <see cref="DirectionalAxis" />
	/// </summary>
	private DirectionalAxis _directionalAxis;

	private bool _enabled = true;


	/// <summary>
	///     Holds the value for <see cref="Tag" />
	/// </summary>
	private string _tag;

	/// <summary>
	///     Holds the value for <see cref="X" />
	/// </summary>
	private double _x;

	/// <summary>
	///     Holds the value for <see cref="Y" />
	/// </summary>
	private double _y;

	/// <summary>
	///     Holds the value for <see cref="Z" />
	/// </summary>
	private double _z;

	/// <summary>
	/// Every new drilling gets a fresh Tag, which Equals and GetHashCode depend on, so two new
	/// drillings are never equal.
	/// </summary>
	public Drilling()
	{
		DirectionalAxis = new DirectionalAxis(Axis.Z, Direction.Down);
		Tag = Guid.NewGuid().ToString();
		Diameter = DefaultDrillingDiameter;
	}

	public string DirectionalAxisString { get; set; }

	/// <summary>
	///     Diameter of the drilling
	/// </summary>
	public double Diameter
	{
		get => _diameter;
		set => SetProperty(ref _diameter, value);
	}

	/// <summary>
	///     Axis to drill along
	/// </summary>
	public DirectionalAxis DirectionalAxis
	{
		get => _directionalAxis;
		set => SetProperty(ref _directionalAxis, value);
	}

	public string Tag
	{
		get => _tag;
		set => SetProperty(ref _tag, value);
	}

	/// <summary>
	///     X axis location
	/// </summary>
	public double X
	{
		get => _x;
		// Coordinates are stored rounded to one decimal, e.g. 12.34 becomes 12.3, so equality
		// compares rounded values.
		set => SetProperty(ref _x, Math.Round(value, 1));
	}

	/// <summary>
	///     Y axis location
	/// </summary>
	public double Y
	{
		get => _y;
		set => SetProperty(ref _y, Math.Round(value, 1));
	}

	/// <summary>
	///     Z axis location
	/// </summary>
	public double Z
	{
		get => _z;
		set => SetProperty(ref _z, Math.Round(value, 1));
	}

	/// <summary>
	///     Toggles whether a logic flow drilling should be executed
	/// </summary>
	public bool Enabled
	{
		get => _enabled;
		// Unlike the other properties this raises no change notification, and Clone does not copy
		// it, so clones are always enabled.
		set => _enabled = value;
	}

	/// <summary>
	///     Duplicate a drilling with a new tag
	/// </summary>
	/// <returns>Duplicated drilling with new tag</returns>
	public Drilling Duplicate(Axis mirrorAxis = Axis.Undefined)
	{
		// The clone keeps the source Tag until it is replaced below, so the copy only becomes
		// distinct after the Tag assignment.
		var newDrilling = Clone();

		// Mirroring negates just the chosen coordinate, e.g. X 10.5 with Axis.X becomes -10.5;
		// Axis.Undefined leaves all three unchanged.
		newDrilling.X = mirrorAxis == Axis.X ? X * -1 : X;
		newDrilling.Y = mirrorAxis == Axis.Y ? Y * -1 : Y;
		newDrilling.Z = mirrorAxis == Axis.Z ? Z * -1 : Z;
		newDrilling.Tag = Guid.NewGuid().ToString();

		return newDrilling;
	}

	/// <summary>
	///     Flips the drilling to drill from the opposite direction
	/// </summary>
	public void FlipAxisDirection()
	{
		// Only Up and Down are handled; any other Direction value throws.
		DirectionalAxis = DirectionalAxis.Direction switch
		{
			Direction.Up => DirectionalAxis with { Direction = Direction.Down },
			Direction.Down => DirectionalAxis with { Direction = Direction.Up },
			_ => throw new ArgumentOutOfRangeException(),
		};
	}

	/// <summary>
	///     Cycles between X,Y,Z axis options
	/// </summary>
	public void CycleAxis()
	{
		// Z wraps around to X, and Undefined goes to X, so repeated calls cycle X, Y, Z and never
		// return to Undefined.
		DirectionalAxis = DirectionalAxis.Axis switch
		{
			Axis.Undefined => DirectionalAxis with { Axis = Axis.X },
			Axis.X => DirectionalAxis with { Axis = Axis.Y },
			Axis.Y => DirectionalAxis with { Axis = Axis.Z },
			Axis.Z => DirectionalAxis with { Axis = Axis.X },
			_ => throw new ArgumentOutOfRangeException()
		};
	}

	#region Equality, Copy

	/// <summary>
	///     Creates a clone of a drilling to prevent pass by reference
	/// </summary>
	/// <returns>Cloned drilling</returns>
	public Drilling Clone()
	{
		// Tag is copied, so the clone equals the source; use Duplicate for a separately identified
		// drilling.
		return new Drilling
		{
			Diameter = Diameter,
			X = X,
			Y = Y,
			Z = Z,
			Tag = Tag,
			DirectionalAxis = DirectionalAxis
		};
	}

	#region Interface Implementation

	object ICloneable.Clone() => Clone();

	#endregion

	#endregion

	#region Comparison Operators / Hashcode

	public bool Equals(Drilling other)
	{
		if (other is null)
		{
			return false;
		}

		if (ReferenceEquals(this, other))
		{
			return true;
		}

		return Tag == other.Tag
		       && Diameter == other.Diameter
		       && DirectionalAxis == other.DirectionalAxis
		       && X == other.X
		       && Y == other.Y
		       && Z == other.Z;
	}

	/// <inheritdoc />
	public override bool Equals(object obj)
	{
		return Equals(obj as Drilling);
	}

	/// <inheritdoc />
	public override int GetHashCode()
	{
		var hash = new HashCode();
		// Only Tag is hashed, so equal drillings, which must share a Tag, get equal hashes;
		// changing Tag while the drilling is in a hash set makes it unfindable.
		hash.Add(Tag);
		return hash.ToHashCode();
	}

	/// <summary>
	///     Performs an equality check on Drilling
	/// </summary>
	/// <param name="left">Left side</param>
	/// <param name="right">Right side</param>
	/// <returns>True if left equals right</returns>
	public static bool operator ==(Drilling left, Drilling right)
	{
		return EqualityComparer<Drilling>.Default.Equals(left, right);
	}

	/// <summary>
	///     Performs an inequality check on Drilling
	/// </summary>
	/// <param name="left">Left side</param>
	/// <param name="right">Right side</param>
	/// <returns>True if left does not equal right</returns>
	public static bool operator !=(Drilling left, Drilling right)
	{
		return !(left == right);
	}

	#endregion
}
