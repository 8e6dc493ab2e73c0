/*
 * Contract for snapping during a drag: it is started for one entity, then shows snap lines and
 * returns a snap delta from the manipulator's current transformation.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface ISnappingService
{
    void StartSnappingForEntity(string entityId);
    void FindAndShowSnaplines(Transformation manipulatorTransformation);
    Vector3D GetSnappingOptionsDelta(Transformation manipulatorTransformation);
}
