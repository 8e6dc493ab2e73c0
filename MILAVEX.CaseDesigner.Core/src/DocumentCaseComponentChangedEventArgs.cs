/*
 * Carries the affected case components and a new code for a case-component change event; both are
 * set once in the constructor.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

public class DocumentCaseComponentChangedEventArgs : EventArgs
{
    public DocumentCaseComponentChangedEventArgs(IEnumerable<CaseComponent> caseComponents, string newCode)
    {
        CaseComponents = caseComponents;
        NewCode = newCode;
    }

    public IEnumerable<CaseComponent> CaseComponents { get; }
    public string NewCode { get; }
}
