/*
 * Bundles what a mouse command needs to know about one mouse event. That covers the entity id, the
 * cursor position, the view orientation, the view mode, the action mode, and whether the pointer
 * was over the toolbar. All of it is fixed at construction except the three button states, which
 * are read from the stored event.
 */
using MILAVEX.CaseDesigner.Models;
using devDept.Eyeshot;
using devDept.Geometry;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    internal class MouseCommandData
    {
        // for performance, we will not add a mouse event data property, just a MouseState object
        private readonly MouseEventArgs _mouseEventArgs;


        public MouseCommandData(int entityId, Point3D mouseCursorPosition, CaseView viewOrientation,
            ViewMode viewMode, actionType actionMode, MouseEventArgs mouseEventArgs, bool mouseInToolbar)
        {
            EntityId = entityId;
            MouseCursorPosition = mouseCursorPosition;
            ViewOrientation = viewOrientation;
            ViewMode = viewMode;
            ActionMode = actionMode;
            // The event is kept only so the button-state properties can read from it. It is not
            // exposed as a property.
            _mouseEventArgs = mouseEventArgs;
            MouseInToolbar = mouseInToolbar;
        }
        public int EntityId { get; }
        public Point3D MouseCursorPosition { get; }
        public CaseView ViewOrientation { get; }
        public ViewMode ViewMode { get; }
        public actionType ActionMode { get; }
        public bool MouseInToolbar { get; }
        /// <summary>
        /// Unlike the other properties, each button state is read from the stored event every time
        /// it is accessed, not copied when the object is built.
        /// </summary>
        public MouseButtonState LeftButton => _mouseEventArgs.LeftButton;
        public MouseButtonState RightButton => _mouseEventArgs.RightButton;
        public MouseButtonState MiddleButton => _mouseEventArgs.MiddleButton;   
    }
}
