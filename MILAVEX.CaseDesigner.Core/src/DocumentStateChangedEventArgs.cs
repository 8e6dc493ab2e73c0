/*
 * Event data carrying the affected document and the reason its state changed, both fixed at
 * construction.
 */
using System;

namespace MILAVEX.CaseDesigner.Core
{
    public class DocumentStateChangedEventArgs : EventArgs
    {
        public DocumentStateChangedEventArgs(DocumentStateChangedReason reason, IDocument document)
        {
            Reason = reason;
            Document = document;
        }

        public DocumentStateChangedReason Reason { get; }
        public IDocument Document { get; }

    }
}
