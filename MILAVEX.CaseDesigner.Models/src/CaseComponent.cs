/*
 * Models a placed case component on top of Component, holding its placement, orientation, grouping
 * and display state. It also derives price, work units and flags, where a non-null custom value
 * wins over the default. The sub-category type selects a default vector rotation and the list of
 * parent planes. The copy constructor gives each copy a fresh unique reference and new empty lists
 * before CaseComponentProjection.CloneTo runs, and CloneWithReference then swaps in a
 * caller-chosen reference. A plain Component becomes a CaseComponent through
 * CaseComponentProjection.ProjectTo.
 */
using devDept.Geometry;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MILAVEX.CaseDesigner.Models;
public record CaseComponent : Component
{
    private Anchors? anchors;
    public Anchors? Anchors
    {
        get => anchors;
        set => anchors = value;
    }

    private AxisRotation? axisRotation;
    public AxisRotation? AxisRotation
    {
        get => axisRotation;
        set => axisRotation = value;
    }

    private CaseView caseView;
    public CaseView CaseView
    {
        get => caseView;
        set => caseView = value;
    }

    /// <summary>
    /// True as soon as any one of the three permissions is set.
    /// </summary>
    public bool Editable => Movable || Deletable || Rotatable;

    private List<string> groups = [];
    public List<string> Groups
    {
        get => groups;
        set => groups = value;
    }

    private Position position;
    public Position Position
    {
        get => position;
        set => position = value;
    }

    private string? tag;
    public string? Tag
    {
        get => tag;
        set => tag = value;
    }

    private bool visible = true;

    public bool Visible
    {
        get => visible;
        set => visible = value;
    }

    private bool isTemplateComponent = false;

    public bool IsTemplateComponent
    {
        get => isTemplateComponent;
        set => isTemplateComponent = value;
    }

    private string parentReference = string.Empty;

    public string ParentReference
    {
        get => parentReference;
        set => parentReference = value;
    }

    private double rotation = 0;

    public double Rotation
    {
        get => rotation;
        set => rotation = value;
    }

    private double? rotationInY;

    public double? RotationInY
    {
        get => rotationInY;
        set => rotationInY = value;
    }

    private double? rotationInX;

    public double? RotationInX
    {
        get => rotationInX;
        set => rotationInX = value;
    }

    /// <summary>
    /// Looks only at Rotation: with Rotation 0 and RotationInX 90, Rotated is still false.
    /// </summary>
    public bool Rotated => Rotation != 0;

    /// <summary>
    /// Each new instance starts with its own freshly generated upper-case GUID string.
    /// </summary>
    private string uniqueReference = System.Guid.NewGuid().ToString().ToUpperInvariant();

    public string UniqueReference
    {
        get => uniqueReference;
        set => uniqueReference = value;
    }

    /// <summary>
    /// True when ToolShape differs from its type's default value.
    /// </summary>
    public bool HasToolShape => ToolShape != default;

    public bool HasParentSnapping => ParentSnapping != default || CustomParentSnapping != default;

    /// <summary>
    /// Null and empty lists both count as no drillings; a non-empty standard or custom list is
    /// enough.
    /// </summary>
    public bool HasDrillings => (Drillings != null && Drillings.Count != 0) || (CustomDrillings != null && CustomDrillings.Count != 0);

    /// <summary>
    /// Only null falls back to the default: CustomMachiningTime 0 with DefaultMachiningTime 2.5
    /// yields 0, while null yields 2.5.
    /// </summary>
    public double MachiningWorkUnits => CustomMachiningTime ?? DefaultMachiningTime;

    public double AssemblyWorkUnits => CustomAssemblyTime ?? DefaultAssemblyTime;


    public bool AreFastenersMountedOnParent => DefaultParentFace == ParentFace.Inside;

    private EntitySnapping splitSnapPoint;
    public EntitySnapping SplitSnapPoint
    {
        get => splitSnapPoint;
        set => splitSnapPoint = value;
    }

    private int numberOfFasteners;
    public int NumberOfFasteners
    {
        get => numberOfFasteners;
        set => numberOfFasteners = value;
    }

    /// <summary>
    /// Same rule as the work units: a set CustomBasePrice, even 0, replaces DefaultBasePrice.
    /// </summary>
    public double Price => CustomBasePrice ?? DefaultBasePrice;

    private string displayGroup;
    public string DisplayGroup
    {
        get => displayGroup;
        set => displayGroup = value;
    }

    private Direction3D direction3D;
    public Direction3D Direction3D
    {
        get => direction3D;
        set => direction3D = value;
    }

    private bool fastenerFromSettings;
    public bool FastenerFromSettings
    {
        get => fastenerFromSettings;
        set => fastenerFromSettings = value;
    }


    /// <summary>
    /// Corner types turn 120 degrees about (1, 1, -1), braces turn 180 degrees about (-1, 0, -1),
    /// and the listed extrusion, castor, handle and latch types turn 180 degrees about (0, 1, -1).
    /// Any other type, SlamLidExtrusion included, gets VectorRotation.Default(), written out in
    /// full so it binds to the type rather than to this class's VectorRotation property.
    /// </summary>
    public VectorRotation DefaultVectorRotation()
    => SubCategoryType switch
    {
        ComponentSubCategory.Corner => new VectorRotation(new Vector3D(1, 1, -1), 120),
        ComponentSubCategory.CornerStackable => new VectorRotation(new Vector3D(1, 1, -1), 120),
        ComponentSubCategory.CornerCastor => new VectorRotation(new Vector3D(1, 1, -1), 120),
        ComponentSubCategory.AngleExtrusion => new VectorRotation(new Vector3D(0, 1, -1), 180),
        ComponentSubCategory.EdgeCastor => new VectorRotation(new Vector3D(0, 1, -1), 180),
        ComponentSubCategory.LidBaseExtrusion => new VectorRotation(new Vector3D(0, 1, -1), 180),
        ComponentSubCategory.DoubleAngleExtrusion => new VectorRotation(new Vector3D(0, 1, -1), 180),
        ComponentSubCategory.Brace => new VectorRotation(new Vector3D(-1, 0, -1), 180),
        ComponentSubCategory.HingedBrace => new VectorRotation(new Vector3D(-1, 0, -1), 180),
        ComponentSubCategory.CornerHandle => new VectorRotation(new Vector3D(0, 1, -1), 180),
        ComponentSubCategory.RecessedPullOutHandle => new VectorRotation(new Vector3D(0, 1, -1), 180),
        ComponentSubCategory.CornerLatch => new VectorRotation(new Vector3D(0, 1, -1), 180),
        _ => MILAVEX.CaseDesigner.Models.VectorRotation.Default(),
    };

    /// <summary>
    /// Stays null until assigned; DefaultVectorRotation neither reads nor fills it.
    /// </summary>
    private VectorRotation? vectorRotation;

    public VectorRotation? VectorRotation
    {
        get => vectorRotation;
        set => vectorRotation = value;
    }

    private List<CaseView> relatedViewOrientations = [];
    public List<CaseView> RelatedViewOrientations
    {
        get => relatedViewOrientations;
        set => relatedViewOrientations = value;
    }


    /// <summary>
    /// Builds a new list on each call. Corner types get three planes, braces and the extrusion,
    /// edge castor, handle and latch types get two, SlamLidExtrusion gets only ZX, and any other
    /// type gets XY alone.
    /// </summary>
    public List<Plane> ParentPlanes()
    => SubCategoryType
       switch
    {
        ComponentSubCategory.Corner => [Plane.XY, Plane.XZ, Plane.ZY],
        ComponentSubCategory.CornerStackable => [Plane.XY, Plane.XZ, Plane.ZY],
        ComponentSubCategory.Brace => [Plane.XY, Plane.YZ],
        ComponentSubCategory.HingedBrace => [Plane.XY, Plane.YZ],
        ComponentSubCategory.CornerCastor => [Plane.XY, Plane.XZ, Plane.ZY],
        ComponentSubCategory.AngleExtrusion => [Plane.XY, Plane.XZ],
        ComponentSubCategory.EdgeCastor => [Plane.XY, Plane.XZ],
        ComponentSubCategory.SlamLidExtrusion => [Plane.ZX],
        ComponentSubCategory.LidBaseExtrusion => [Plane.XY, Plane.XZ],
        ComponentSubCategory.DoubleAngleExtrusion => [Plane.XY, Plane.XZ],
        ComponentSubCategory.CornerHandle => [Plane.XY, Plane.XZ],
        ComponentSubCategory.RecessedPullOutHandle => [Plane.XY, Plane.XZ],
        ComponentSubCategory.CornerLatch => [Plane.XY, Plane.XZ],
        _ => [Plane.XY],
    };

    private bool autoSizeAndPosition;
    public bool AutoSizeAndPosition
    {
        get => autoSizeAndPosition;
        set => autoSizeAndPosition = value;
    }

    /// <summary>
    /// The copy constructor runs first and assigns a new GUID; the object initializer then
    /// overwrites it with the given reference.
    /// </summary>
    public CaseComponent CloneWithReference(string uniqueReference) =>
    new(this) { UniqueReference = uniqueReference };

    public CaseComponent()
    {
    }

    /// <summary>
    /// SetsRequiredMembers lets callers use this constructor without an object initializer for
    /// required members.
    /// </summary>
    [SetsRequiredMembers]
    public CaseComponent(Component component) : this()
    {
        // this() runs first, so field defaults such as visible and the new GUID are already in
        // place when the projection fills this instance from component.
        CaseComponentProjection.ProjectTo(component, this);
    }

    [SetsRequiredMembers]
    public CaseComponent(CaseComponent other) : base(other)
    {
        // New lists and a new reference are assigned here instead of being kept from the source,
        // before CloneTo runs.
        Groups = [];
        ParentReference = string.Empty;
        UniqueReference = System.Guid.NewGuid().ToString().ToUpperInvariant();
        RelatedViewOrientations = [];

        CaseComponentProjection.CloneTo(other, this);
    }
}
