namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface ILidExtrusionService
{
    /// <summary>
    /// Carries changed entities together with their blocks, so handlers can update both at once.
    /// </summary>
    event EventHandler<(List<Entity>, BlockKeyedCollection)>? EntitiesChanged;

    /// <summary>
    /// Defaults to all views.
    /// </summary>
    bool ChamferLidExtrusions(CaseView viewOrientation = CaseView.All);
    void SetCutLidExtrusionVisibilityByViewOrientation(CaseView view, bool visible);

    /// <summary>
    /// Executes the boolean operations on specific <see cref="CaseView"/>
    /// The input is the <see cref="CaseView"/> which is currently being edited and where the booleans should be performed
    /// </summary>
    void ExecuteBooleanOperations(CaseView view);
    void PerformLidExtrusionBooleanOrCutting(CaseView view);
}
