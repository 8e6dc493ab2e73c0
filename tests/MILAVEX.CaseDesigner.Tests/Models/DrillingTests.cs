/*
 * Unit tests for Drilling: its defaults, rounding of coordinates, the difference between Clone and
 * Duplicate, flipping and cycling its directional axis, and cloning a list. At sets diameter 8 so
 * copied values differ from the 5.5 default.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Tests.Models;

public class DrillingTests
{
    private static Drilling At(double x, double y, double z) => new() { X = x, Y = y, Z = z, Diameter = 8 };

    [Fact]
    public void NewDrillingGoesDownZWithDefaultDiameterAndOwnTag()
    {
        var a = new Drilling();
        Assert.Equal(new DirectionalAxis(Axis.Z, Direction.Down), a.DirectionalAxis);
        Assert.Equal(5.5, a.Diameter);
        // Each new drilling gets its own tag, and tags take part in equality, so two fresh
        // drillings are unequal.
        Assert.NotEqual(a, new Drilling());
    }

    [Fact]
    public void CoordinatesAreRoundedToOneDecimal()
    {
        // Traced: 12.34 becomes 12.3, -0.06 becomes -0.1, and halfway 7.25 becomes 7.2, so ties go
        // to the even digit.
        var d = At(12.34, -0.06, 7.25);
        Assert.Equal((12.3, -0.1, 7.2), (d.X, d.Y, d.Z));
    }

    [Fact]
    public void CloneKeepsTagAndValuesButNotDisabledState()
    {
        var d = At(1, 2, 3);
        d.Enabled = false;
        // Clone keeps the tag, so copy and source are equal with the same hash, yet the copy comes
        // back enabled.
        var c = d.Clone();
        Assert.NotSame(d, c);
        Assert.Equal(d, c);
        Assert.Equal(d.GetHashCode(), c.GetHashCode());
        Assert.True(c.Enabled);
    }

    /// <summary>
    /// Duplicate negates only the coordinate of the mirror axis, leaves all three for Undefined,
    /// and always gives a new tag.
    /// </summary>
    [Theory]
    [InlineData(Axis.X, -10.5, 2, 3)]
    [InlineData(Axis.Y, 10.5, -2, 3)]
    [InlineData(Axis.Z, 10.5, 2, -3)]
    [InlineData(Axis.Undefined, 10.5, 2, 3)]
    public void DuplicateMirrorsOnlyTheGivenAxisAndGetsNewTag(Axis mirror, double x, double y, double z)
    {
        var d = At(10.5, 2, 3);
        var dup = d.Duplicate(mirror);
        Assert.Equal((x, y, z), (dup.X, dup.Y, dup.Z));
        Assert.Equal(d.Diameter, dup.Diameter);
        Assert.NotEqual(d.Tag, dup.Tag);
    }

    [Fact]
    public void FlipSwapsUpAndDownAndRejectsOtherDirections()
    {
        var d = new Drilling();
        d.FlipAxisDirection();
        Assert.Equal(Direction.Up, d.DirectionalAxis.Direction);
        d.FlipAxisDirection();
        Assert.Equal(Direction.Down, d.DirectionalAxis.Direction);
        d.DirectionalAxis = new DirectionalAxis(Axis.X, Direction.Left);
        // Only Up and Down can flip; Left throws ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(d.FlipAxisDirection);
    }

    [Fact]
    public void CycleAxisRunsXYZAndStartsUndefinedAtX()
    {
        var d = new Drilling { DirectionalAxis = new DirectionalAxis(Axis.Undefined, Direction.Up) };
        var seen = new List<Axis>();
        // Undefined steps to X, then Y, Z and wraps to X, while the direction is left as Up.
        for (var i = 0; i < 4; i++) { d.CycleAxis(); seen.Add(d.DirectionalAxis.Axis); }
        Assert.Equal([Axis.X, Axis.Y, Axis.Z, Axis.X], seen);
        Assert.Equal(Direction.Up, d.DirectionalAxis.Direction);
    }

    [Fact]
    public void ListCloneCopiesEachDrilling()
    {
        var list = new List<Drilling> { At(1, 1, 1), At(2, 2, 2) };
        // The list clone is equal element by element, but no element is shared with the source.
        var copy = list.Clone();
        Assert.Equal(list, copy);
        Assert.All(copy.Zip(list), p => Assert.NotSame(p.First, p.Second));
    }
}
