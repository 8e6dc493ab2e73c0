/*
 * Stores an axis and a value along it, plus an optional Y origin that stays null unless set.
 */
using devDept.Geometry;
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Models;

public record ParentSnapping
{
    private Axis _axis;
    private double _value;
    private double? _originY;

    /// <summary>
    /// Newtonsoft.Json builds the object through this parameterless constructor and then fills the
    /// public setters.
    /// </summary>
    [JsonConstructor]
    public ParentSnapping()
    {
    }

    public ParentSnapping(Axis axis, double value) : this()
    {
        Axis = axis;
        Value = value;
    }

    public Axis Axis
    {
        get => _axis;
        set => _axis = value;
    }

    public double Value
    {
        get => _value;
        set => _value = value;
    }

    public double? OriginY
    {
        get => _originY;
        set => _originY = value;
    }
}
