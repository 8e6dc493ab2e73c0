/*
 * Pairs a horizontal and a vertical anchor, each holding an orientation and a distance, and can
 * rebuild an equal copy field by field.
 */
namespace MILAVEX.CaseDesigner.Models;
public readonly record struct Anchors(HorizontalAnchor Horizontal, VerticalAnchor Vertical)
{
    public HorizontalAnchor HorizontalAnchor => Horizontal;
    public VerticalAnchor VerticalAnchor => Vertical;
    public Anchors CloneTo()
    => new(new HorizontalAnchor(Horizontal.Orientation, Horizontal.Distance), new VerticalAnchor(Vertical.Orientation, Vertical.Distance));
}

public readonly record struct HorizontalAnchor(HorizontalOrientation Orientation, double Distance);
