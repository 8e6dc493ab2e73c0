// Stand-in for devDept Eyeshot (devDept.Eyeshot.Control, devDept.Graphics): WPF controls that hold their document,
// selection, camera and view settings and draw nothing. Screen/world conversions use a plain orthographic mapping.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Media;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace devDept.Eyeshot
{
    using devDept.Eyeshot.Control;

    public enum viewType { Top, Bottom, Front, Back, Rear, Left, Right, Iso, Trimetric, TopLeftFront }
    public enum actionType { None, SelectByPick, SelectVisibleByPick }
    public enum projectionType { Perspective, Orthographic, Parallel }
    public enum selectionFilterType { Entity, Face }
    public enum displayType { Rendered }
    public enum rotationCenterType { Point, AtMouseLocationAndAutoTarget }
    public enum zoomStyleType { ToMousePosition, Center }
    public enum zoomFitType { Elements }
    public enum backfaceColorMethodType { EntityColor, SameAsFrontFace }
    public enum ColorMapType { Default }

    public interface IDesign
    {
        Viewport ActiveViewport { get; }
    }

    public class Camera
    {
        public Point3D Target { get; set; }
        public double Distance { get; set; }
        public double FocalLength { get; set; }
        public projectionType ProjectionMode { get; set; } = projectionType.Perspective;
        public Quaternion Rotation { get; set; } = new();
        public Camera() : this(Point3D.Origin, 100, viewType.Trimetric, 50) { }
        public Camera(Point3D target, double distance, viewType view, double focalLength)
        { Target = target; Distance = distance; FocalLength = focalLength; Rotation = Viewport.RotationOf(view); }
        // Direction the camera looks along (the rotated -Z axis).
        public Vector3D ViewNormal => (Vector3D)(Transformation.CreateRotation(Rotation) * -Vector3D.AxisZ);
        public Camera Clone() => new() { Target = (Point3D)Target.Clone(), Distance = Distance, FocalLength = FocalLength, ProjectionMode = ProjectionMode, Rotation = (Quaternion)Rotation.Clone() };
    }

    public class RenderParams { }
    public class SelectedItem(object item) { public object Item { get; } = item; }
    public class CameraMoveEventArgs : EventArgs { public Camera? Camera { get; init; } }
    public class WorkCompletedEventArgs : EventArgs { public Translators.WorkUnit? WorkUnit { get; init; } }

    public class Viewport
    {
        public Workspace? Parent { get; internal set; }
        public Camera Camera { get; set; } = new();
        public displayType DisplayMode { get; set; } = displayType.Rendered;
        public ObservableCollection<ToolBar> ToolBars { get; } = [new ToolBar(), new ToolBar()];
        public ToolBar ToolBar => ToolBars[0];
        public List<Control.Labels.Label> Labels { get; } = [];
        public BackgroundSettings Background { get; } = new();
        public RotateSettings Rotate { get; } = new();
        public ZoomSettings Zoom { get; } = new();
        public CoordinateSystemIconSettings CoordinateSystemIcon { get; } = new();
        public System.Drawing.Size Size { get; set; } = new(800, 600);
        public void SetView(viewType view) => SetView(view, false, false);
        /// <summary>
        /// The animate argument is ignored in this stub and the new rotation is set at once,
        /// whereas Eyeshot animates the camera to the new view when asked to.
        /// </summary>
        public void SetView(viewType view, bool zoomFit, bool animate) { Camera.Rotation = RotationOf(view); if (zoomFit) ZoomFit(); }
        public void ZoomFit() => ZoomFit(Parent?.Entities);
        /// <summary>
        /// The margin argument is ignored in this stub and the fit is the same as the plain
        /// ZoomFit, unlike Eyeshot, which leaves that margin around the fitted entities.
        /// </summary>
        public void ZoomFit(int margin) => ZoomFit();
        public void ZoomFit(IList<Entity>? entities, bool selectedOnly = false, int margin = 0)
        {
            var list = entities?.Where(e => e.Visible && (!selectedOnly || e.Selected)).ToList() ?? [];
            if (list.Count == 0) return;
            Utility.BoundingBox(list.SelectMany(e => new[] { e.BoxMin, e.BoxMax }), out var min, out var max);
            Camera.Target = Point3D.MidPoint(min, max);
            Camera.Distance = Math.Max(1, min.DistanceTo(max));
        }
        public void RotateCamera(Vector3D axis, double angleDeg) => Camera.Rotation = new Quaternion(axis, angleDeg) * Camera.Rotation;
        internal static Quaternion RotationOf(viewType view) => view switch
        {
            viewType.Top => new Quaternion(),
            viewType.Bottom => new Quaternion(Vector3D.AxisX, 180),
            viewType.Front => new Quaternion(Vector3D.AxisX, 90),
            viewType.Back or viewType.Rear => new Quaternion(Vector3D.AxisZ, 180) * new Quaternion(Vector3D.AxisX, 90),
            viewType.Left => new Quaternion(Vector3D.AxisZ, -90) * new Quaternion(Vector3D.AxisX, 90),
            viewType.Right => new Quaternion(Vector3D.AxisZ, 90) * new Quaternion(Vector3D.AxisX, 90),
            _ => new Quaternion(Vector3D.AxisZ, 45) * new Quaternion(Vector3D.AxisX, 60),
        };
    }

    public class ObjectManipulator
    {
        public class ObjectManipulatorEventArgs : EventArgs
        {
            public Transformation Transformation { get; }
            public ObjectManipulatorEventArgs(Transformation t) => Transformation = t;
        }
        public double Size { get; set; }
        public bool Visible { get; set; }
        public bool ShowOriginalWhileEditing { get; set; }
        public bool ShowTransformationLabel { get; set; } = true;
        public bool Ball { get; set; }
        public bool TranslateX { get; set; }
        public bool TranslateY { get; set; }
        public bool TranslateZ { get; set; }
        public bool RotateX { get; set; }
        public bool RotateY { get; set; }
        public bool RotateZ { get; set; }
        public double RotationStep { get; set; }
        public double TranslationStep { get; set; }
        public bool Dragging { get; protected set; }
        public Transformation Transformation { get; set; } = new();
        public Point3D Position { get; set; } = Point3D.Origin;
        public Entity? PickedEntity { get; set; }
        public EntityList Entities { get; } = new();
        public event EventHandler<ObjectManipulatorEventArgs>? MouseDown;
        public event EventHandler<ObjectManipulatorEventArgs>? MouseDrag;
        public event EventHandler<ObjectManipulatorEventArgs>? MouseUp;
        public ObjectManipulator() : this(100, false, true, true, true, true, true, true, true, true, 0, 0) { }
        public ObjectManipulator(double size, bool visible, bool showOriginalWhileEditing, bool ball, bool translateX, bool translateY, bool translateZ,
            bool rotateX, bool rotateY, bool rotateZ, double rotationStep, double translationStep)
        {
            Size = size; Visible = visible; ShowOriginalWhileEditing = showOriginalWhileEditing; Ball = ball; TranslateX = translateX; TranslateY = translateY;
            TranslateZ = translateZ; RotateX = rotateX; RotateY = rotateY; RotateZ = rotateZ; RotationStep = rotationStep; TranslationStep = translationStep;
        }
        public void Enable(Transformation t, bool center) { Transformation = (Transformation)t.Clone(); Visible = true; }
        public void Cancel() { Visible = false; Dragging = false; Entities.Clear(); }
        protected virtual bool OnMouseDown(MouseButtonEventArgs e, Viewport viewport) { Dragging = true; MouseDown?.Invoke(this, new(Transformation)); return true; }
        protected virtual bool OnMouseUp(MouseButtonEventArgs e, Viewport viewport) { Dragging = false; MouseUp?.Invoke(this, new(Transformation)); return true; }
        protected virtual bool OnDrag(ref Point lastPoint, Point curPoint, Viewport viewport) { MouseDrag?.Invoke(this, new(Transformation)); lastPoint = curPoint; return true; }
        /// <summary>
        /// The manipulator is never drawn in this stub, unlike Eyeshot, which draws its handles in
        /// the viewport.
        /// </summary>
        public virtual void Draw(RenderParams data) { }
    }

    // Holds the document, viewports, selection and view settings; draws nothing.
    public class Workspace : System.Windows.Controls.Control, IDesign
    {
        public enum assemblySelectionType { Leaf, Branch }
        public class ViewChangedEventArgs(Viewport viewport) : Control.Workspace.ViewChangedEventArgs(viewport) { }
        public DesignDocument Document { get; private set; } = new();
        public EntityList Entities => Document.Entities;
        public BlockKeyedCollection Blocks => Document.Blocks;
        public LayerKeyedCollection Layers => Document.Layers;
        public LineTypeKeyedCollection LineTypes => Document.LineTypes;
        public TempEntityList TempEntities { get; } = new();
        public ObservableCollection<Viewport> Viewports { get; } = [];
        public Viewport ActiveViewport => Viewports[0];
        public actionType ActionMode { get; set; }
        public selectionFilterType SelectionFilterMode { get; set; }
        public assemblySelectionType AssemblySelectionMode { get; set; }
        public zoomFitType ZoomFitMode { get; set; }
        public SelectionSettings Selection { get; } = new();
        public BackfaceSettings Backface { get; } = new();
        public ShortcutKeysSettings ShortcutKeys { get; } = new();
        public CurrentBlockSettings CurrentBlock { get; } = new();
        public ObjectManipulator ObjectManipulator { get; set; } = new();
        public int AnimateCameraDuration { get; set; }
        public bool ShowFps { get; set; }
        public bool WriteDepthForTransparents { get; set; }
        public bool AskForHardwareAcceleration { get; set; }
        public bool AskForAntiAliasing { get; set; }
        public bool AntiAliasing { get; set; }
        public Graphics.antialiasingSamplesNumberType AntiAliasingSamples { get; set; }
        public double PlanarShadowOpacity { get; set; }
        public System.Drawing.Size Size { get; set; } = new(800, 600);
        public event EventHandler<ViewChangedEventArgs>? ViewChanged;
        public event EventHandler<CameraMoveEventArgs>? CameraMoveBegin;
        public event EventHandler<CameraMoveEventArgs>? CameraMoveEnd;
        public event EventHandler<CameraMoveEventArgs>? CameraChanged;
        public event EventHandler<WorkCompletedEventArgs>? WorkCompleted;
        public Workspace() => InitializeViewports();

        public void InitializeViewports() { if (Viewports.Count == 0) Viewports.Add(new Viewport { Parent = this, Size = Size }); }
        public void CreateControl() => InitializeViewports();
        /// <summary>
        /// Invalidate and Refresh do nothing in this stub, unlike Eyeshot, where they make the
        /// viewport redraw.
        /// </summary>
        public void Invalidate() { }
        public void Refresh() { }
        public void CompileUserInterfaceElements() { }
        public void AdjustNearAndFarPlanes() { }
        public void SetView(viewType view) => SetView(view, false, false);
        public virtual void SetView(viewType view, bool zoomFit, bool animate)
        {
            ActiveViewport.SetView(view, zoomFit, animate);
            ViewChanged?.Invoke(this, new ViewChangedEventArgs(ActiveViewport));
            CameraChanged?.Invoke(this, new CameraMoveEventArgs { Camera = ActiveViewport.Camera });
        }
        public void ZoomFit() => ActiveViewport.ZoomFit();
        public void ZoomFit(int margin) => ActiveViewport.ZoomFit();
        public void ZoomFit(IList<Entity> entities, bool selectedOnly = false, int margin = 0) => ActiveViewport.ZoomFit(entities, selectedOnly, margin);
        public void RotateCamera(Vector3D axis, double angleDeg, bool animate = false)
        {
            var args = new CameraMoveEventArgs { Camera = ActiveViewport.Camera };
            CameraMoveBegin?.Invoke(this, args);
            ActiveViewport.RotateCamera(axis, angleDeg);
            CameraMoveEnd?.Invoke(this, args);
            CameraChanged?.Invoke(this, args);
        }
        public void SaveView(out Camera saved) => saved = ActiveViewport.Camera.Clone();
        public void RestoreView(Camera saved) => ActiveViewport.Camera = saved.Clone();
        /// <summary>
        /// This stub always reports false, unlike Eyeshot, where the control is busy while a
        /// started work unit is still running.
        /// </summary>
        public bool IsBusy => false;
        /// <summary>
        /// The work unit runs on the caller's thread, and WorkCompleted is raised before StartWork
        /// returns, unlike Eyeshot, which runs the unit on a background thread and raises the event
        /// once it finishes.
        /// </summary>
        public void StartWork(Translators.WorkUnit work) { if (!work.Done) work.DoWork(); WorkCompleted?.Invoke(this, new WorkCompletedEventArgs { WorkUnit = work }); }
        public System.Windows.Point GetMousePosition(MouseEventArgs e) => e.GetPosition(this);
        // Nothing is drawn, so no entity is ever under the cursor or in a box.
        public int GetEntityUnderMouseCursor(Point mousePos, bool selectableOnly = true) => -1;
        public SelectedItem? GetItemUnderMouseCursor(Point mousePos) => null;
        public int FindClosestTriangle(SelectedItem item, Point mousePos, out Point3D point, out int triangle) { point = Point3D.Origin; triangle = -1; return 0; }
        public int[] GetAllVisibleEntities(Rectangle selectionBox, bool selectableOnly = true) => [];
        // Plain mapping: the screen plane is the camera's view plane through its target, 1 pixel = 1 unit, centre of the viewport at the target.
        public Point3D ScreenToWorld(Point mousePos)
        {
            var cam = ActiveViewport.Camera; var r = Transformation.CreateRotation(cam.Rotation);
            var vs = ActiveViewport.Size;
            return cam.Target + r * Vector3D.AxisX * (mousePos.X - vs.Width / 2.0) + r * Vector3D.AxisY * (vs.Height / 2.0 - mousePos.Y);
        }
        public Point3D WorldToScreen(Point3D p)
        {
            var cam = ActiveViewport.Camera; var r = Transformation.CreateRotation(cam.Rotation);
            var d = p - cam.Target; var vs = ActiveViewport.Size;
            return new Point3D(vs.Width / 2.0 + Vector3D.Dot(d, r * Vector3D.AxisX), vs.Height / 2.0 - Vector3D.Dot(d, r * Vector3D.AxisY), 0);
        }
        public bool ScreenToPlane(Point mousePos, Plane plane, out Point3D intPoint)
        {
            var p = ScreenToWorld(mousePos); var n = ActiveViewport.Camera.ViewNormal;
            var hit = plane.IntersectWith(new Segment3D(p - n * 1e6, p + n * 1e6), out var q);
            intPoint = q ?? p;
            return hit;
        }
        /// <summary>
        /// This stub returns a blank bitmap of the requested size, unlike Eyeshot, which renders
        /// the scene into it; the overload below sizes its blank bitmap from the control's Size
        /// times the scales.
        /// </summary>
        public Bitmap RenderToBitmap(System.Drawing.Size size, bool antiAlias = false, bool transparent = false) => new(size.Width, size.Height);
        public Bitmap RenderToBitmap(double scaleX, double scaleY, bool antiAlias, bool transparent) => new((int)(Size.Width * scaleX), (int)(Size.Height * scaleY));
        /// <summary>
        /// This stub does nothing, unlike Eyeshot, which copies a raster image of the view to the
        /// clipboard.
        /// </summary>
        public void CopyToClipboardRaster(System.Drawing.Size size) { }
    }

}

namespace devDept.Eyeshot.Control
{
    public class Design : devDept.Eyeshot.Workspace { }

    public class ToolBarButton
    {
        public enum styleType { PushButton, ToggleButton, FlatWhenNotHovering }
        public ImageSource? Image { get; set; }
        public ImageSource? HoverImage { get; set; }
        public ImageSource? DownImage { get; set; }
        public string? Name { get; set; }
        public string? ToolTipText { get; set; }
        public styleType StyleMode { get; set; }
        public bool Pushed { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public event EventHandler? Click;
        public void PerformClick() { if (StyleMode == styleType.ToggleButton) Pushed = !Pushed; Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ToolBar
    {
        public enum positionType { TopLeft, BottomRight }
        public positionType Position { get; set; }
        public bool Visible { get; set; } = true;
        public IList<ToolBarButton> Buttons { get; }
        public ToolBar() : this(positionType.TopLeft, true, new ObservableCollection<ToolBarButton>()) { }
        public ToolBar(positionType position, bool visible, IList<ToolBarButton> buttons, int padding = 0, int margin = 0, Color? background = null, int cornerRadius = 0, Color? border = null, int borderWidth = 0)
        { Position = position; Visible = visible; Buttons = buttons; }
    }

    public class SelectionSettings
    {
        public Color Color { get; set; }
        public Color ColorDynamic { get; set; }
        public Color HaloInnerColor { get; set; }
        public Color HaloInnerColorDynamic { get; set; }
        public Color HaloOuterColor { get; set; }
        public Color HaloOuterColorDynamic { get; set; }
        public int HaloWidthPolygons { get; set; }
        public int HaloWidthWires { get; set; }
    }

    public class BackfaceSettings { public backfaceColorMethodType ColorMethod { get; set; } }
    public class BackgroundSettings { public Graphics.backgroundStyleType StyleMode { get; set; } public Color TopColor { get; set; } = Color.White; }
    public class RotateSettings { public rotationCenterType RotationCenter { get; set; } public Point3D Center { get; set; } = Point3D.Origin; public bool Enabled { get; set; } = true; }
    public class ZoomSettings { public zoomStyleType ZoomStyle { get; set; } }
    public class CoordinateSystemIconSettings { public bool Visible { get; set; } = true; }
    public class ShortcutKeysSettings { public System.Windows.Forms.Keys CopySelection { get; set; } public System.Windows.Forms.Keys PasteSelection { get; set; } }
    public class CurrentBlockSettings { public linearUnitsType Units { get; set; } = linearUnitsType.Millimeters; }
}

namespace devDept.Eyeshot.Control.Workspace
{
    public class ViewChangedEventArgs(Viewport viewport) : EventArgs
    {
        public Viewport Viewport { get; } = viewport;
    }
}

namespace devDept.Eyeshot.Control.Labels
{
    public abstract class Label
    {
        public object? LabelData { get; set; }
        // Nothing is drawn, so labels have no screen place or size.
        public Point2D OnScreenPosition { get; set; } = Point2D.Origin;
        public System.Drawing.Size Size { get; set; }
        public bool Visible { get; set; } = true;
        public Color FillColor { get; set; }
        public Color Color { get; set; }
        public double CornerRadius { get; set; }
        public ContentAlignment Alignment { get; set; }
    }

    public class LeaderAndText : Label
    {
        public Point3D AnchorPoint { get; set; }
        public string Text { get; set; }
        public Font Font { get; set; }
        public Vector2D Offset { get; set; }
        public LeaderAndText(Point3D anchorPoint, string text, Font font, Color color, Vector2D offset)
        { AnchorPoint = anchorPoint; Text = text; Font = font; Color = color; Offset = offset; }
    }
}

namespace devDept.Graphics
{
    public enum antialiasingSamplesNumberType { x2, x4 }
    public enum backgroundStyleType { Solid, LinearGradient }
    public static class RenderContextUtility
    {
        public static System.Drawing.Point ConvertPoint(System.Windows.Point p) => new((int)p.X, (int)p.Y);
    }
}
