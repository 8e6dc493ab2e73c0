/*
 * A WPF 3D design control built on the Eyeshot `Design` base. The constructor and the first
 * `Loaded` event set up the viewport, toolbar, selection look and manipulator. All view changes go
 * through `TrackView`, which keeps a current and previous orientation that are exposed as
 * `CaseView` values. The projection mode is a dependency property that stays in step with the
 * active camera.
 */
using System.Diagnostics;
using System.Windows;
using System.Drawing;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Graphics;

using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Commands;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public sealed class EyeShotRenderer : Design, IEyeShotRenderer, IEyeShotModel
{
    #region Dependency Properties

    /// <summary>
    /// Defaults to orthographic. Its change callback updates the camera, so values set by binding
    /// or `SetValue` also reach it, not just values set through the CLR setter.
    /// </summary>
    public static readonly DependencyProperty ProjectionModeProperty =
        DependencyProperty.Register(
            nameof(ProjectionMode),
            typeof(projectionType),
            typeof(EyeShotRenderer),
            new FrameworkPropertyMetadata(
                projectionType.Orthographic,
                OnProjectionModeChanged
            )
        );

    #endregion

    private readonly EyeShotRendererToolbarButtons _toolbar;

    public EyeShotRenderer()
    {
        _currentViewType = viewType.TopLeftFront;
        _previousViewType = viewType.TopLeftFront;
        ZoomFitMode = zoomFitType.Elements;
        ActionMode = actionType.SelectVisibleByPick;
        Backface.ColorMethod = backfaceColorMethodType.SameAsFrontFace;

        AnimateCameraDuration = 400;
        // The frame counter is shown only when a debugger is attached.
        ShowFps = Debugger.IsAttached;
        WriteDepthForTransparents = true;
        

        // Viewport and toolbar setup waits for `Loaded` because the viewport objects it touches
        // are used only after the control is loaded.
        Loaded += OnLoadedHandler;

        Layers.CreateDefaultLayers();
        LineTypes.CreateDefaultLineTypes();
        CurrentBlock.Units = linearUnitsType.Millimeters;
        _toolbar = new EyeShotRendererToolbarButtons();
        SetSelectionColor(Color.DodgerBlue);

        // Empty ShortcutKeys is disabling the copy and paste shortcut
        ShortcutKeys.CopySelection = System.Windows.Forms.Keys.None;
        ShortcutKeys.PasteSelection = System.Windows.Forms.Keys.None;
    }

    private viewType _currentViewType;
    private viewType _previousViewType;

    /// <summary>
    /// Hides the base `SetView` so that public view changes are recorded by `TrackView` before the
    /// camera moves.
    /// </summary>
    public void SetView(viewType viewType, bool zoomFit, bool animate)
    {
        TrackView(viewType);
        base.SetView(viewType, zoomFit, animate);
    }

    private void SetTrackedView(viewType view)
    {
        TrackView(view);
        base.SetView(view);
    }

    /// <summary>
    /// `TopLeftFront` is the initial value and is never saved as "previous". From the start,
    /// setting Top and then Front leaves current = Front and previous = Top. A single switch from
    /// the start leaves previous at `TopLeftFront`.
    /// </summary>
    private void TrackView(viewType view)
    {
        if (_currentViewType != viewType.TopLeftFront)
        {
            _previousViewType = _currentViewType;
        }

        _currentViewType = view;
    }
    public void SetViewOrientation(CaseView viewOrientation, bool zoomFit, bool animate)
    {
        SetView(GetViewOrientation(viewOrientation), zoomFit, animate);
    }


    /// <summary>
    /// One base colour is used at three opacities: about 31% for the fill (80/255), opaque for the
    /// inner halo and 25% for the outer halo. The dynamic variants copy the static ones, so the
    /// highlight looks the same either way.
    /// </summary>
    public void SetSelectionColor(Color color)
    {
        Selection.Color = Color.FromArgb(80, color);
        Selection.ColorDynamic = Selection.Color;
        Selection.HaloInnerColor = Color.FromArgb(255, color);
        Selection.HaloInnerColorDynamic = Selection.HaloInnerColor;
        Selection.HaloOuterColor = Color.FromArgb(64, color);
        Selection.HaloOuterColorDynamic = Selection.HaloOuterColor;
        Selection.HaloWidthPolygons = 4;
        Selection.HaloWidthWires = 2;
    }

    public selectionFilterType SelectionType
    {
        get => SelectionFilterMode;
        set => SelectionFilterMode = value;
    }
    /// <summary>
    /// Reading maps the tracked view back to `CaseView`. Both `TopLeftFront` and `Trimetric` read
    /// back as Isometric.
    /// </summary>
    public CaseView ViewOrientation
    {
        get => GetCaseView(_currentViewType);
        set =>
            SetTrackedView(GetViewOrientation(value));
    }

    public projectionType ProjectionMode
    {
        get => (projectionType)GetValue(ProjectionModeProperty);
        // Before switching, this setter returns to pick selection, shows toolbar 0 and hides
        // toolbar 1. It sets the camera directly, and the change callback then skips re-applying
        // the unchanged value.
        set
        {
            ActionMode = actionType.SelectVisibleByPick;
            ActiveViewport.ToolBars[0].Visible = true;
            ActiveViewport.ToolBars[1].Visible = false;
            ActiveViewport.Camera.ProjectionMode = value;
            SetValue(ProjectionModeProperty, value);
        }
    }

    public Color SelectionColor => Selection.ColorDynamic;
    public ObjectManipulator Manipulator => ObjectManipulator;

    public CaseView PreviousViewOrientation => GetCaseView(_previousViewType);

    #region Initialization

    private bool _rendererInitialised;

    /// <summary>
    /// `Loaded` can fire more than once, for example when the control is re-parented, so this flag
    /// makes the setup run once.
    /// </summary>
    private void OnLoadedHandler(object sender, EventArgs e)
    {
        if (_rendererInitialised) return;

        SetupDefaultViewport();

        // Runs only after the viewport, toolbar and manipulator are set up.
        this.ConnectEyeShotAwareExtension<EyeShotRendererService>();
        _rendererInitialised = true;
    }

    private void SetupDefaultViewport()
    {
        Viewports[0].Rotate.RotationCenter = rotationCenterType.AtMouseLocationAndAutoTarget;
        Viewports[0].Rotate.Center = Point3D.Origin;
        Viewports[0].Zoom.ZoomStyle = zoomStyleType.ToMousePosition;
        // Custom buttons go into toolbar `index` of the first viewport before the view toolbar is
        // created.
        AddCustomButtonsToToolbar(0);
        _toolbar.CreateViewToolBar(Viewports[0]);
        SetupManipulator();
    }

    private void AddCustomButtonsToToolbar(int index)
    {
        var btn = new ToolBarButton
        {
            Image = ResourceHelpers.ImageFromResource("ToggleDimensions_64.png"),
            Name = "ToggleDimensions",
            StyleMode = ToolBarButton.styleType.ToggleButton,
            ToolTipText = "Show/Hide dimensions"
        };

        // The command runs with a null parameter and no check of `CanExecute`.
        btn.Click += (_, _) => { DesignCommands.ToggleDimensionsVisibility.Execute(null); };
        Viewports[0].ToolBars[index].Buttons.Add(btn);
    }

    private void SetupManipulator()
    {
        // Wraps the existing manipulator instead of discarding it. Editing then hides the original
        // shape and the transformation text.
        ObjectManipulator = new MyObjectManipulator(ObjectManipulator)
        {
            ShowOriginalWhileEditing = false,
            ShowTransformationLabel = false
        };

        // Rebuilds the UI elements after the manipulator has been swapped.
        CompileUserInterfaceElements();
    }

    #endregion
    #region Private EyeShot Methods
    /// <summary>
    /// Isometric and any unknown value become `Trimetric`, and Back maps to `Rear`.
    /// </summary>
    private static viewType GetViewOrientation(CaseView viewOrientation)
    {
        return viewOrientation switch
        {
            CaseView.Isometric => viewType.Trimetric,
            CaseView.Top => viewType.Top,
            CaseView.Bottom => viewType.Bottom,
            CaseView.Front => viewType.Front,
            CaseView.Back => viewType.Rear,
            CaseView.Left => viewType.Left,
            CaseView.Right => viewType.Right,
            _ => viewType.Trimetric
        };
    }
    
    private static CaseView GetCaseView(viewType view)
    {
        return view switch
        {
            viewType.Top => CaseView.Top,
            viewType.Bottom => CaseView.Bottom,
            viewType.Front => CaseView.Front,
            viewType.Rear => CaseView.Back,
            viewType.Left => CaseView.Left,
            viewType.Right => CaseView.Right,
            _ =>CaseView.Isometric
        };
    }
    /// <summary>
    /// Exits when the value is unchanged, when the object is not this control, or when the viewport
    /// or camera is missing. Any exception while reading them also ends the call without changing
    /// the camera.
    /// </summary>
    private static void OnProjectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if ((projectionType)e.OldValue == (projectionType)e.NewValue)
            return;

        if (d is not EyeShotRenderer control)
            return;

        try
        {
            if (control.ActiveViewport?.Camera is null)
                return;
        }
        catch
        {
            return;
        }

        control.ActiveViewport.Camera.ProjectionMode = (projectionType)e.NewValue;
    }

    #endregion
    # region IRendererInfoService (for unmanaged services, do not use it directly!)
    Viewport IEyeShotRenderer.ActiveViewport => ActiveViewport;
    int IEyeShotRenderer.GetEntityUnderMouseCursor(Point getMousePosAsDrawingPoint, bool selectableOnly) => GetEntityUnderMouseCursor(getMousePosAsDrawingPoint, selectableOnly);

    int[] IEyeShotRenderer.GetAllVisibleEntities(Rectangle selectionBox, bool selectableOnly) => GetAllVisibleEntities(selectionBox, selectableOnly);

    System.Windows.Point IEyeShotRenderer.GetMousePosition(System.Windows.Input.MouseEventArgs mouseEventArgs) =>
        GetMousePosition(mouseEventArgs);

    /// <summary>
    /// Goes through `SetTrackedView` so that calls made through the interface also update the
    /// current and previous orientation.
    /// </summary>
    void IEyeShotRenderer.SetView(viewType viewType) => SetTrackedView(viewType);

    void IEyeShotRenderer.CopyToClipboardRaster(Size size) => CopyToClipboardRaster(size);

    # endregion
}
