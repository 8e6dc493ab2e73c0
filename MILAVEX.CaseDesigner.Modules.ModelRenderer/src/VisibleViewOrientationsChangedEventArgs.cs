/*
 * Event data carrying the case views currently visible. The list is stored as passed, not copied,
 * and its setter can replace it.
 */
using MILAVEX.CaseDesigner.Models;
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    public class VisibleViewOrientationsChangedEventArgs
    {
        public VisibleViewOrientationsChangedEventArgs(IList<CaseView> visibleViewOrientations)
        {
            VisibleViewOrientations = visibleViewOrientations;
        }

        public IList<CaseView> VisibleViewOrientations { get; set; }
    }
}
