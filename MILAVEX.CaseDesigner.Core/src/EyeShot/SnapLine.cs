/*
 * Links a component's snap point to a reference snap point, deriving an Id from both points' Ids
 * and a ReferencingId from the reference side.
 */
namespace MILAVEX.CaseDesigner.Core.EyeShot;

using MILAVEX.CaseDesigner.Models;

public class SnapLine
{
    public SnapLine(SnapPoint componentSnapPoint, SnapPoint referenceSnapPoint)
    {
        ComponentSnapPoint = componentSnapPoint;
        ReferenceSnapPoint = referenceSnapPoint;

        // With no reference entity, the component's upper-cased view name replaces the block name,
        // giving for example "TOP-" followed by the axis.
        var viewCode = referenceSnapPoint.Entity is null
            ? componentSnapPoint.Entity.CaseComponent().CaseView.ToString().ToUpper()
            : referenceSnapPoint.Entity.BlockName;
        ReferencingId = $"{viewCode}-{referenceSnapPoint.Axis}";
        Id = ReferenceSnapPoint.Id + "_" + componentSnapPoint.Id;
    }
    public string ReferencingId { get; private set; }
    public SnapPoint ComponentSnapPoint { get; set; }
    public SnapPoint ReferenceSnapPoint { get; set; }
    public string Id { get; private set; }
    public SnapType SnapType { get => ReferenceSnapPoint.SnapType; }
    public Axis Axis { get => ComponentSnapPoint.Axis; }
}
