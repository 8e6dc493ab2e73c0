/*
 * Contract for the drag manipulator: it is enabled from a mouse button event, reports whether it
 * is active, and raises start, drag and end events with manipulator arguments.
 */
using System.Windows.Input;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    public interface IObjectManipulatorService
    {
        bool IsActive { get; }

        event EventHandler<ObjectManipulatorEventArgs>? StartDragging;
        event EventHandler<ObjectManipulatorEventArgs>? OnDrag;
        event EventHandler<ObjectManipulatorEventArgs>? EndDragging;

        /// <summary>
        /// Takes the mouse button event that starts manipulation.
        /// </summary>
        void EnableManipulator(MouseButtonEventArgs e);

        void Apply(); // if manipulator is dragging, the drag is applied
    }
}
