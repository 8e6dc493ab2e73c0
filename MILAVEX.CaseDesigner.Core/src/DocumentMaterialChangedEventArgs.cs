/*
 * Event data pairing component unique references with the new component id they received; both are
 * set once in the constructor, and the sequence is stored as passed.
 */
using System;
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Core
{
    public class DocumentMaterialChangedEventArgs:EventArgs
    {

        public DocumentMaterialChangedEventArgs(IEnumerable<string> componentUniqueReferences, string newComponentId)
        {
            ComponentUniqueReferences = componentUniqueReferences;
            NewComponentId = newComponentId;
        }

        public IEnumerable<string> ComponentUniqueReferences { get; }
        public string NewComponentId { get; }
    }
}
