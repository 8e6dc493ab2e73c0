/*
 * Copies an existing ObjectManipulator's size, visibility, handles and steps through the base
 * constructor, then drags while holding the pointer inside a screen rectangle. EnableDragging must
 * run first: it enables with an identity transform, picks the first entity, and resets the clamp
 * state. OnDrag clamps each point before the base drag sees it. Draw renders nothing.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System.Drawing;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    public class MyObjectManipulator(ObjectManipulator another) : ObjectManipulator(another.Size, another.Visible, another.ShowOriginalWhileEditing, another.Ball, another.TranslateX, another.TranslateY, another.TranslateZ, another.RotateX, another.RotateY, another.RotateZ, another.RotationStep, another.TranslationStep)
    {
        private Rectangle _bounds;
        private Point _lastValidPointInBounds;

        private bool _first = true;

        public void EnableDragging(Viewport viewport, MouseButtonEventArgs e, Rectangle bounds)
        {
            this.Enable(Transformation.CreateIdentity(), true);
            // Requires Entities to hold at least one entity, because index 0 is read without a
            // check.
            PickedEntity = Entities[0];
            _first = true;
            _bounds = bounds;
            _lastValidPointInBounds = new Point();
        }

        protected override bool OnMouseUp(System.Windows.Input.MouseButtonEventArgs e, Viewport viewport)
        {
            var result = base.OnMouseUp(e, viewport);
            // Dragging is set back to true after the base mouse-up, so releasing the button leaves
            // the manipulator in dragging mode.
            Dragging = true;
            return result;
        }
        protected override bool OnDrag(ref Point lastPoint, Point curPoint, Viewport viewport)
        {
            if (_first)
            {
                // On the first drag step, lastPoint equals curPoint, so the first move gives zero
                // displacement instead of a jump.
                lastPoint = curPoint;
            }
            if (_bounds.Width == 0)
            {
                // A zero-width bounds locks X to the previous point, allowing vertical movement
                // only.
                curPoint.X = lastPoint.X;
            }
            else if (_lastValidPointInBounds.IsEmpty == false)
            {
                // While the last valid point is empty (0,0), no clamping happens. Example: Left
                // 100, Right 300, last valid X 250, cursor X 320 gives X 250.
                if (curPoint.X < _bounds.Left || curPoint.X > _bounds.Right)
                {
                    curPoint.X = _lastValidPointInBounds.X;
                }
            }

            if (_bounds.Height == 0)
            {
                curPoint.Y = lastPoint.Y;
            }
            else if (_lastValidPointInBounds.IsEmpty == false)
            {
                if (curPoint.Y < _bounds.Top || curPoint.Y > _bounds.Bottom)
                {
                    curPoint.Y = _lastValidPointInBounds.Y;
                }
            }
            _first = false;
            // Stores the clamped point, so the next out-of-range move falls back to this accepted
            // position.
            _lastValidPointInBounds = curPoint;
            return base.OnDrag(ref lastPoint, curPoint, viewport);
        }

        public override void Draw(RenderParams data)
        {

        }

    }
}
