/*
 * Unit tests pinning the axis rules of case components: the default vector rotation, which angles
 * count as a rotation, and how a component's subcategory picks its default rotation axis, angle
 * and number of parent planes. They also fix the value semantics, text form and JSON round trip of
 * ParentSnapping and DirectionalAxis. The helper Of builds a component with only its subcategory
 * set, so each expectation depends on that enum alone.
 */
using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Tests.Models;

public class AxisRulesTests
{
    /// <summary>
    /// The subcategory is carried as the Category's EnumValue, so each test case differs only in
    /// that cast enum value.
    /// </summary>
    private static CaseComponent Of(ComponentSubCategory sub) => new() { SubCategory = new Category(0) { EnumValue = (int)sub } };

    [Fact]
    public void DefaultVectorRotationIsQuarterTurnAboutMinusZ()
    {
        var r = VectorRotation.Default();
        Assert.Equal((0d, 0d, -1d, 90d), (r.Vector3D.X, r.Vector3D.Y, r.Vector3D.Z, r.Angle));
        Assert.True(r.IsRotation);
    }

    /// <summary>
    /// Only zero is not a rotation: a full 360 turn and a negative angle both count, so 360 is not
    /// reduced to zero first.
    /// </summary>
    [Theory]
    [InlineData(0, false)]
    [InlineData(360, true)]
    [InlineData(-90, true)]
    public void AnyNonzeroAngleIsARotation(double angle, bool expected) =>
        Assert.Equal(expected, new VectorRotation(Vector3D.AxisZ, angle).IsRotation);

    /// <summary>
    /// Columns are subcategory, expected axis x, y, z, angle and parent plane count; e.g. Corner
    /// turns 120 degrees about (1, 1, -1) with three planes, while Undefined matches
    /// VectorRotation.Default with one plane.
    /// </summary>
    [Theory]
    [InlineData(ComponentSubCategory.Corner, 1, 1, -1, 120, 3)]
    [InlineData(ComponentSubCategory.CornerCastor, 1, 1, -1, 120, 3)]
    [InlineData(ComponentSubCategory.AngleExtrusion, 0, 1, -1, 180, 2)]
    [InlineData(ComponentSubCategory.Brace, -1, 0, -1, 180, 2)]
    [InlineData(ComponentSubCategory.CornerLatch, 0, 1, -1, 180, 2)]
    [InlineData(ComponentSubCategory.Undefined, 0, 0, -1, 90, 1)]
    public void SubCategoryGivesVectorRotationAndParentPlanes(ComponentSubCategory sub, double x, double y, double z, double angle, int planes)
    {
        var c = Of(sub);
        var r = c.DefaultVectorRotation();
        Assert.Equal((x, y, z, angle), (r.Vector3D.X, r.Vector3D.Y, r.Vector3D.Z, r.Angle));
        Assert.Equal(planes, c.ParentPlanes().Count);
    }

    [Fact]
    public void SlamLidExtrusionMountsOnZXOnly()
    {
        // Assert.Single fails unless exactly one plane comes back, and the planes are compared by
        // their normal.
        var plane = Assert.Single(Of(ComponentSubCategory.SlamLidExtrusion).ParentPlanes());
        Assert.Equal(Plane.ZX.AxisZ, plane.AxisZ);
    }

    [Fact]
    public void ParentSnappingKeepsAxisValueAndOptionalOrigin()
    {
        // OriginY is null when not given, and the `with` copy shows it takes part in equality.
        var s = new ParentSnapping(Axis.Y, 12.5);
        Assert.Equal((Axis.Y, 12.5, (double?)null), (s.Axis, s.Value, s.OriginY));
        Assert.Equal(s, new ParentSnapping(Axis.Y, 12.5));
        Assert.NotEqual(s, s with { OriginY = 3 });
    }

    [Fact]
    public void ParentSnappingReadsBackFromJson()
    {
        var s = new ParentSnapping(Axis.X, -4) { OriginY = 7 };
        // OriginY, set by initializer, must survive serialize and deserialize for the records to
        // compare equal.
        Assert.Equal(s, JsonConvert.DeserializeObject<ParentSnapping>(JsonConvert.SerializeObject(s)));
    }

    /// <summary>
    /// Down and Left both print as minus, so every direction other than Up gives "-".
    /// </summary>
    [Theory]
    [InlineData(Axis.X, Direction.Up, "X+")]
    [InlineData(Axis.Z, Direction.Down, "Z-")]
    [InlineData(Axis.Y, Direction.Left, "Y-")]
    public void DirectionalAxisPrintsPlusOnlyForUp(Axis axis, Direction direction, string text) =>
        Assert.Equal(text, new DirectionalAxis(axis, direction).ToString());

    [Fact]
    public void DirectionalAxisDeconstructsAndComparesByValue()
    {
        var (axis, direction) = new DirectionalAxis(Axis.Y, Direction.Down);
        Assert.Equal((Axis.Y, Direction.Down), (axis, direction));
        // An empty `with` copy equals the original, while a different direction makes the values
        // unequal.
        Assert.Equal(new DirectionalAxis(Axis.Y, Direction.Down), new DirectionalAxis(Axis.Y, Direction.Down) with { });
        Assert.NotEqual(new DirectionalAxis(Axis.Y, Direction.Down), new DirectionalAxis(Axis.Y, Direction.Up));
    }
}
