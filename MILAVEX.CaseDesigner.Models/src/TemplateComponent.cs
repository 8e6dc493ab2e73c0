/*
 * Describes one component placed in a template: its JSON-mapped code, the references that link it
 * to a parent, the parent face it sits on, and optional size, placement, rotation and display
 * settings. As a record, it compares by the values of all its fields. The hand-written copy
 * constructor is what with-expressions and derived records use to duplicate it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Models
{
  public record TemplateComponent
  {
    private double? rotationInX;
    private double? rotationInY;

    /// <summary>
    /// Newtonsoft reads and writes this property under the JSON name "code" instead of ComponentId.
    /// </summary>
    [JsonProperty("code")]
    public required string ComponentId { get; set; }

    public required string UniqueReference { get; init; }

    public required string ParentReference { get; init; }

    /// <summary>
    /// Defaults to Outside when whoever creates the component does not set it.
    /// </summary>
    public ParentFace ParentFace { get; init; } = ParentFace.Outside;

    public Size? Size { get; init; }

    public AxisRotation? AxisRotation { get; init; }

    public Position? Position { get; init; }

    public string? Tag { get; init; }

    public bool? Visible { get; init; } = true;

    public double? Rotation { get; init; }

    public double? RotationInX { get => rotationInX; set => rotationInX = value; }

    public double? RotationInY { get => rotationInY; set => rotationInY = value; }

    public string? DisplayGroup { get; init; }

    public bool? Deletable { get; init; }

    /// <summary>
    /// Starts as true and is get-only, so only a constructor can set it; the copy constructor takes
    /// it from the original.
    /// </summary>
    public bool IsTemplateComponent { get; } = true;

    public VectorRotation? VectorRotation { get; set; }

    public Direction3D? Direction3D { get; set; }

    public TemplateComponent()
    {
    }

    /// <summary>
    /// Marks the required members as satisfied, so callers of this constructor need no object
    /// initializer. Each property is assigned from the original as it is, so nothing is
    /// deep-copied.
    /// </summary>
    [SetsRequiredMembers]
    protected TemplateComponent(TemplateComponent original)
    {
      this.ComponentId = original.ComponentId;
      this.UniqueReference = original.UniqueReference;
      this.ParentReference = original.ParentReference;
      this.ParentFace = original.ParentFace;
      this.Size = original.Size;
      this.AxisRotation = original.AxisRotation;
      this.Position = original.Position;
      this.Tag = original.Tag;
      this.Visible = original.Visible;
      this.Rotation = original.Rotation;
      this.RotationInX = original.RotationInX;
      this.RotationInY = original.RotationInY;
      this.DisplayGroup = original.DisplayGroup;
      this.Deletable = original.Deletable;
      this.IsTemplateComponent = original.IsTemplateComponent;
      this.VectorRotation = original.VectorRotation;
      this.Direction3D = original.Direction3D;
    }
  }
}
