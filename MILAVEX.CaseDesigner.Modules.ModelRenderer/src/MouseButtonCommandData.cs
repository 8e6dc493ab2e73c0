/*
 * Extends the mouse command data with the button that changed, its new state, and the button event
 * itself.
 */
using MILAVEX.CaseDesigner.Models;
using devDept.Eyeshot;
using devDept.Geometry;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    internal class MouseButtonCommandData : MouseCommandData
    {
        /// <summary>
        /// The button event and mouseEventArgs are separate parameters. Since MouseButtonEventArgs
        /// derives from MouseEventArgs, callers can pass the same event for both.
        /// </summary>
        public MouseButtonCommandData(MouseButtonEventArgs eventArgs, int entityId, Point3D mouseCursorPosition, CaseView viewOrientation,
            ViewMode viewMode, actionType actionMode, MouseEventArgs mouseEventArgs, bool mouseInToolbar) : base(entityId, mouseCursorPosition, viewOrientation,
            viewMode, actionMode, mouseEventArgs, mouseInToolbar)
        {
            MouseButtonEventArgs = eventArgs;
            // ChangedButton and ButtonState are copied out here, so they keep the values they had
            // at construction.
            ChangedButton = eventArgs.ChangedButton;
            ButtonState = eventArgs.ButtonState;
        }
        public MouseButton ChangedButton { get; }
        public MouseButtonState ButtonState { get; }
        public MouseButtonEventArgs MouseButtonEventArgs { get; }
    }
}
