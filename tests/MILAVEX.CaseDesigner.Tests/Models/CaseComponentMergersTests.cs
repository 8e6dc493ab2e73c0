/*
 * Unit tests for copying a template component onto a case component and for filling custom
 * properties from property overrides. Target gives every mergeable field a recognisable old value,
 * so each test can see which fields a merge replaced and which it left alone. The override tests
 * check that unset overrides fall back to the component's defaults, including after an earlier
 * fill, and that null JSON values for a category's flags read as defaults.
 */
using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Tests.Models;

public class CaseComponentMergersTests
{
    /// <summary>
    /// Tag "keep" and the old values mark fields a merge must not touch unless the template sets
    /// them.
    /// </summary>
    private static CaseComponent Target() => new()
    {
        ComponentId = "C-OLD", UniqueReference = "U-OLD", ParentReference = "P-OLD", Tag = "keep", Visible = true,
        Position = new Position(1, 2, 3), Rotation = 15, DisplayGroup = "G-OLD", Size = new Size(1, 1, 1), Deletable = true,
    };

    [Fact]
    public void SetOverridesReplaceAndRequiredFieldsAlwaysCopy()
    {
        var target = Target();
        new TemplateComponent
        {
            ComponentId = "C1", UniqueReference = "U1", ParentReference = "P1", Visible = false, Position = new Position(5, 6, 7),
            Rotation = 90, Size = new Size(10, 20, 30), Deletable = false, DisplayGroup = "G1",
        }.MergeTo(target);
        // ComponentId, UniqueReference and ParentReference are always copied, and the merge also
        // marks the target as a template component.
        Assert.Equal(("C1", "U1", "P1"), (target.ComponentId, target.UniqueReference, target.ParentReference));
        Assert.Equal((false, new Position(5, 6, 7), 90d), (target.Visible, target.Position, target.Rotation));
        Assert.Equal((new Size(10, 20, 30), false, "G1"), (target.Size, target.Deletable, target.DisplayGroup));
        Assert.True(target.IsTemplateComponent);
    }

    [Fact]
    public void MissingOverridesLeaveTheComponentAsItWas()
    {
        var target = Target();
        // Visible = null counts as not set, so the target keeps true; every other unset override
        // likewise leaves the old value and VectorRotation stays null.
        new TemplateComponent { ComponentId = "C1", UniqueReference = "U1", ParentReference = "P1", Visible = null }.MergeTo(target);
        Assert.Equal(("keep", true, new Position(1, 2, 3)), (target.Tag, target.Visible, target.Position));
        Assert.Equal((15d, "G-OLD", new Size(1, 1, 1), true), (target.Rotation, target.DisplayGroup, target.Size, target.Deletable));
        Assert.Null(target.VectorRotation);
    }

    [Fact]
    public void VectorRotationAndDirectionAreCopiedNotShared()
    {
        var template = new TemplateComponent
        {
            ComponentId = "C1", UniqueReference = "U1", ParentReference = "P1",
            VectorRotation = new VectorRotation(new Vector3D(0, 1, -1), 180), Direction3D = new Direction3D(1, 0, 0),
        };
        var target = Target();
        template.MergeTo(target);
        Assert.Equal(180, target.VectorRotation!.Value.Angle);
        // NotSame together with Equal shows the vector is copied, so later changes to the
        // template's vector cannot move the target.
        Assert.NotSame(template.VectorRotation.Value.Vector3D, target.VectorRotation.Value.Vector3D);
        Assert.Equal(template.VectorRotation.Value.Vector3D, target.VectorRotation.Value.Vector3D);
        Assert.NotSame(template.Direction3D, target.Direction3D);
        Assert.Equal((1d, 0d, 0d), (target.Direction3D.X, target.Direction3D.Y, target.Direction3D.Z));
    }

    [Fact]
    public void ComponentOverridesWinAndNullFallsBackToDefaults()
    {
        var c = new CaseComponent { Code = "STD", Description = "Standard" };
        // The second argument is passed as null; these cases run without it. ComponentCode
        // replaces Code, MachiningTime is copied, and the unset Description keeps "Standard".
        c.FillCustomPropertiesFromOverrides(new ComponentPropertyOverrides { ComponentCode = "MINE", MachiningTime = 4 }, null!);
        Assert.Equal(("MINE", "Standard", 4d), (c.Code, c.Description, c.MachiningTime));
        // Code goes back to "STD" after empty overrides, so an unset override falls back to the
        // default rather than keeping the previous override.
        c.FillCustomPropertiesFromOverrides(new ComponentPropertyOverrides(), null!);
        Assert.Equal("STD", c.Code);
    }

    [Fact]
    public void CategoryWithNullAdminOnlyAndSortReadsAsFalseAndZero()
    {
        // Null adminOnly and sort in the JSON must read as false and 0 instead of failing.
        var category = Newtonsoft.Json.JsonConvert.DeserializeObject<Category>(
            """{"id":4,"description":"Panels","enumValue":1,"parentCategoryId":null,"adminOnly":null,"sort":null}""")!;
        Assert.Equal((4, false, 0), (category.Id, category.AdminOnly, category.Sort));
    }

    [Fact]
    public void EmptyOverridesSetNothingAndLeaveTheSelectionListFlagUnset()
    {
        Assert.False(new ComponentPropertyOverrides().AnyValuesSet());
        var c = new CaseComponent { CustomShowInSelectionLists = false };
        c.FillCustomPropertiesFromOverrides(new ComponentPropertyOverrides(), null!);
        // The fill resets the flag from false to null, as the empty overrides leave it unset.
        Assert.Null(c.CustomShowInSelectionLists);
    }
}
