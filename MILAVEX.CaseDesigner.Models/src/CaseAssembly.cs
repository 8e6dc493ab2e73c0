/*
 * Holds the box sizes and the component list of a case, with a GUID ConfigId fixed at
 * construction; SetCaseComponents fills in each missing CaseView from the component's parent
 * chain.
 */
using MILAVEX.CaseDesigner.Common;

namespace MILAVEX.CaseDesigner.Models;

public class CaseAssembly
{
    public CaseAssembly() => ConfigId = Guid.NewGuid().ToString();

    public Size BoxSize { get; set; }

    public Size OldBoxSize { get; set; }

    public IList<CaseComponent> CaseComponents { get; set; }

    public string ConfigId { get; }

    public void SetCaseComponents(IList<CaseComponent> caseComponents)
    {
        // Null input becomes an empty list, so CaseComponents is not null after this call.
        if (caseComponents == null)
        {
            CaseComponents = new List<CaseComponent>();

            return;
        }

        // Updates components in place and keeps the same list instance.
        foreach (var component in caseComponents)
        {
            if (component.CaseView == CaseView.Undefined) component.CaseView = GetComponentCaseView(component, caseComponents);
        }

        CaseComponents = caseComponents;
    }

    private static CaseView GetComponentCaseView(CaseComponent component, IList<CaseComponent> componentList)
    {
        // A ParentReference that names a CaseView, ignoring case, ends the walk. Otherwise the
        // walk follows the parent with that UniqueReference, and a missing parent gives Undefined.
        if (Enum.TryParse(component.ParentReference, true, out CaseView caseView)) return caseView;

        var parent = componentList.FirstOrDefault(x => x.UniqueReference == component.ParentReference);

        return parent == null ? CaseView.Undefined : GetComponentCaseView(parent, componentList);
    }
}
