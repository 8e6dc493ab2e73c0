/*
 * Renders images of the current case model from a private off-screen Eyeshot Design, for report
 * views, files, the clipboard and extrusion cutting details. Each public method uses Send on the
 * synchronization context captured at construction. The method then copies the modeler's blocks,
 * entities and dimension lines into _design, orients and zooms the camera, and renders a bitmap.
 * Most paths empty the design afterwards. Every path shares that one Design, its camera and its
 * entity list, so each render relies on the steps just before it having set the view it expects.
 * Extrusion details come from cutting cloned solids with planes and rendering the left and right
 * pieces.
 */
using DynamicExpresso;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;
using System.Drawing;
using Size = System.Drawing.Size;
using Prism.Logging;
using System.Drawing.Imaging;
using Color = System.Drawing.Color;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using System.Threading;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Snapshot;

public class SnapshotService : ISnapshotService
{
    /// <summary>
    /// Read once from the injected settings; only ShowModelDimensionLinesInSnapshotReport is used,
    /// deciding whether the trimetric report image shows dimension lines.
    /// </summary>
    private readonly GeneralSettings _generalSettings;

    /// <summary>
    /// Render size used whenever CreateSnapshot gets no size, and the reference size
    /// SetOptimalZoomLevel passes to GetTallestViewSide.
    /// </summary>
    private static readonly Size _defaultSnapshotSize = new Size(1886, 1352);

    private readonly IEyeShotModeler _eyeShotModeler;

    private readonly ILogger _logger;

    private readonly EyeShotRendererService _eyeShotRendererService;

    /// <summary>
    /// One off-screen scene shared by every snapshot method; its Blocks and Entities are refilled
    /// with clones before each render, so hiding, cutting and clearing never touch the live model.
    /// </summary>
    private readonly Design _design = new Design();

    /// <summary>
    /// Captured while the constructor runs, so the service must be built on a thread that has a
    /// context or construction throws. Public methods call Send on it, which blocks the caller
    /// until the work has run there.
    /// </summary>
    private readonly SynchronizationContext _syncRoot = SynchronizationContext.Current ??
        throw new InvalidOperationException("A synchronization context is required in SnapshotService.");

    private readonly IDocumentManagerService _documentManagerService;

    public SnapshotService(IEyeShotModeler eyeShotModeler, ILogger logger, EyeShotRendererService eyeShotRendererService,
        IEnumerable<ISettings> settings, IDocumentManagerService documentManagerService)
    {
        _documentManagerService = documentManagerService;
        _eyeShotModeler = eyeShotModeler;
        _logger = logger;
        _eyeShotRendererService = eyeShotRendererService;

        // CreateTrimetricSnapshot renders at this design size; the other paths pass their own size
        // or fall back to the default.
        _design.Size = new Size(970, 750);
        _design.AskForHardwareAcceleration = true;
        _design.AskForAntiAliasing = true;
        _design.AntiAliasingSamples = devDept.Graphics.antialiasingSamplesNumberType.x4;
        _design.AntiAliasing = true;
        _design.PlanarShadowOpacity = 0;

        _design.InitializeViewports();
        _design.CreateControl();

        _design.Layers.CreateDefaultLayers();
        _design.LineTypes.CreateDefaultLineTypes();
        // Starting camera only; each snapshot path sets its own orientation, rotation or
        // projection before rendering.
        _design.ActiveViewport.Camera = new Camera(Point3D.Origin, 200, devDept.Eyeshot.viewType.Trimetric, 50.0);

        _generalSettings = settings.GetByTypeOrDefault<GeneralSettings>();
    }

    public Dictionary<CaseView, byte[]> CreateSnapshots()
    {
        var snapshots = new Dictionary<CaseView, byte[]>();

        // Send waits for the lambda, so snapshots holds the finished dictionary when it is
        // returned.
        _syncRoot.Send(_ => { snapshots = CreateSnapshotsInternal(); }, null);

        return snapshots;
    }

    public byte[] CreateTrimetricSnapshot()
    {
        var snapshot = Array.Empty<byte>();

        _syncRoot.Send(_ =>
        {
            // Copies only visible dimension lines and, unlike the camera paths, does not clear
            // afterwards; the copy stays until the next SynchronizeCollections clears it.
            SynchronizeCollections();
            snapshot = CreateSnapShotForView(CaseView.Trimetric, _design.Size);
        }, null);

        return snapshot;
    }

    public byte[] CreateCameraSnapshotToFile(Quaternion cameraRotation, string filePath)
    {
        // With a bare file name, GetDirectoryName returns an empty string, and for a root path it
        // returns null; in both cases there is no directory to create.
        var directory = Path.GetDirectoryName(filePath);
        // The directory is created on the calling thread, before the render is marshalled to the
        // context.
        if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);

        var result = Array.Empty<byte>();

        _syncRoot.Send(_ =>
        {
            var snapshot = CreateCameraSnapshot(cameraRotation, true);

            // A null bitmap leaves result empty and skips writing the file.
            if (snapshot == null) return;

            File.WriteAllBytes(Path.Combine(filePath), snapshot.ToByteArray());
            result = snapshot.ToByteArray();
        }, null);

        return result;
    }

    public byte[] CreateCameraSnapshotToClipboard(Quaternion cameraRotation)
    {
        var result = Array.Empty<byte>();

        _syncRoot.Send(_ =>
        {
            var snapshot = CreateCameraSnapshot(cameraRotation, false);

            if (snapshot == null) return;

            // The Bitmap object itself goes on the clipboard; an empty return means the render
            // gave null and the clipboard was not touched.
            Clipboard.SetData(DataFormats.Bitmap, snapshot);
            result = snapshot.ToByteArray();
        }, null);

        return result;
    }

    public IEnumerable<ExtrusionCuttingDetail> CreateExtrusionCuttingDetails()
    {
        //we need to run this on the UI thread
        var snapshots = new List<ExtrusionCuttingDetail>();

        _syncRoot.Send(_ => { snapshots = GetExtrusionCuttingDetails(); }, null);

        return snapshots;
    }

    /// <summary>
    /// Copies visible entities and dimension lines, hides the ids the renderer service reports as
    /// hidden, applies the rotation, fits to all entities in parallel projection, renders, then
    /// clears. True selects a solid background and false a linear gradient.
    /// </summary>
    private Bitmap? CreateCameraSnapshot(Quaternion cameraRotation, bool useTransparentBackground)
    {
        SynchronizeCollections();

        HideHiddenEntities();

        _design.ActiveViewport.Background.StyleMode = useTransparentBackground
            ? devDept.Graphics.backgroundStyleType.Solid
            : devDept.Graphics.backgroundStyleType.LinearGradient;

        _design.ActiveViewport.Camera.Rotation = cameraRotation;
        _design.ActiveViewport.ZoomFit(_design.Entities);
        _design.ActiveViewport.Camera.ProjectionMode = projectionType.Parallel;
        var snapshot = CreateSnapshot();
        ClearCollections();
        return snapshot;
    }


    private Dictionary<CaseView, byte[]> CreateSnapshotsInternal()
    {
        // False brings in every dimension line regardless of visibility; they are then hidden for
        // the six orthographic views.
        SynchronizeCollections(false);

        SetOptimalZoomLevel();

        _design.ActiveViewport.Background.StyleMode = devDept.Graphics.backgroundStyleType.Solid;

        _design.Entities.OfType<LinearDim>().ToList().ForEach(x => x.Visible = false);

        //create reference image for report
        var result = new Dictionary<CaseView, byte[]>
        {
            { CaseView.Front, CreateSnapShotForView(CaseView.Front) },
            { CaseView.Right, CreateSnapShotForView(CaseView.Right) },
            { CaseView.Left, CreateSnapShotForView(CaseView.Left) },
            { CaseView.Plan, CreateSnapShotForView(CaseView.Plan) },
            { CaseView.Bottom, CreateSnapShotForView(CaseView.Bottom) },
            { CaseView.Rear, CreateSnapShotForView(CaseView.Rear) },
        };

        //add back dimension lines if needed
        if (_generalSettings.ShowModelDimensionLinesInSnapshotReport)
            _design.Entities.OfType<LinearDim>().ToList().ForEach(x => x.Visible = true);

        // Rendered after the dimension lines are restored, so only this view can show them; with
        // the setting off they stay hidden here too.
        result.Add(CaseView.Trimetric, CreateSnapShotForView(CaseView.Trimetric));

        // The visibility changes need no undo because the copied entities are discarded here.
        ClearCollections();

        return result;
    }

    /// <summary>
    /// Orients to the side GetTallestViewSide picks from the model's bounding box measured against
    /// the default snapshot size, then fits all entities before the per-view renders start.
    /// </summary>
    private void SetOptimalZoomLevel()
    {
        var boundingBox = _design.Entities.BoundingBox();

        var tallestSide = boundingBox.GetTallestViewSide(_defaultSnapshotSize);

        _design.SetViewOrientation(tallestSide);
        _design.ActiveViewport.ZoomFit(_design.Entities);
    }

    private void ClearCollections()
    {
        _design.Blocks.Clear();
        _design.Entities.Clear();
    }

    /// <summary>
    /// Clears, clones every block but the first, clones all entities, appends dimension lines from
    /// the renderer service (only visible ones unless false is passed), then drops each entity
    /// whose category is HoleCutter.
    /// </summary>
    private void SynchronizeCollections(bool onlyVisibleEntities = true)
    {
        try
        {
            ClearCollections();

            _design.Blocks.AddRange(_eyeShotModeler.ModelBlocks.Skip(1).Select(b => b.CloneWithEntityData()));

            _design.Entities.AddRange(_eyeShotModeler.ModelEntities.Select(e => e.CloneWithEntityData()));

            _design.Entities.AddRange(_eyeShotRendererService.GetModelDimensionLineEntities(onlyVisibleEntities));

            _design.Entities.RemoveAll(x => x.Category() == ComponentCategory.HoleCutter);

            _design.Invalidate();
        }
        catch (Exception exception)
        {
            // On any failure the design is emptied and the error logged rather than thrown, so
            // callers carry on and render an empty scene.
            ClearCollections();
            _logger.Log(exception, new[] { ("msg", "Snapshot Failed") });
        }
    }

    private void HideHiddenEntities()
    {
        foreach (var hiddenEntityId in _eyeShotRendererService.HiddenEntityIds())
        {
            // Ids not found among the copied entities are skipped.
            var entity = _design.Entities.GetEntityById(hiddenEntityId);
            if (entity != null) entity.Visible = false;
        }
    }

    private byte[] CreateSnapShotForView(CaseView view, Size? snapshotSize = null)
    {
        _design.SetViewOrientation(view);
        _design.ZoomFit(20);

        // A null bitmap becomes an empty array, so every dictionary entry has a non-null value.
        return CreateSnapshot(snapshotSize)?.ToByteArray() ?? Array.Empty<byte>();
    }

    private Bitmap? CreateSnapshot(Size? snapshotSize = null)
    {
        snapshotSize ??= _defaultSnapshotSize;

        // Returns null when RenderToBitmap yields none; otherwise the Bitmap, which callers turn
        // into bytes.
        var snapshot = _design.RenderToBitmap((Size)snapshotSize, false, true);

        if (snapshot == null) return null;

        //always start with a new memory stream to prevent corrupted images.
        //annoying but it works
        using var ms = new MemoryStream();

        snapshot.Save(ms, ImageFormat.Png);

        return snapshot;
    }

    private List<ExtrusionCuttingDetail> GetExtrusionCuttingDetails()
    {
        //clip extrusion and convert to combination view
        var snapshots = new List<ExtrusionCuttingDetail>();

        // Combinations come from the modeler's entities and the document's MainEdgeExtrusionCode
        // parameter; each one gets its own snapshot set.
        var combos = new ExtrusionCuttingCombinations().CreateFromEntities(_eyeShotModeler.ModelEntities.ToEntityList(),
            _documentManagerService.GetParameterValue<string>("MainEdgeExtrusionCode"));

        foreach (var combo in combos.Items)
        {
            var detail = new ExtrusionCuttingDetail(combo);
            var snapshotsData = GetExtrusionCuttingSnapshots(combo.MainExtrusionId, combo.OppositeExtrusionId);
            // WithSnapshots returns a detail that is reassigned before adding, so the listed
            // detail is the one carrying the images.
            detail = detail.WithSnapshots(snapshotsData);
            snapshots.Add(detail);
        }

        return snapshots;
    }

    private ExtrusionSnapshots GetExtrusionCuttingSnapshots(string mainId, string oppositeId)
    {
        var result = new ExtrusionSnapshots();

        // Removes whatever an earlier call left, since the design is filled below only with cut
        // pieces.
        ClearCollections();

        var snapshotSize = new Size(600, 300);

        //get main extrusion 
        var main = _eyeShotModeler.ModelBlocks.FirstOrDefault(x => x.Name == mainId)?.Entities.FirstOrDefault(e => e is Solid)?.Clone();

        // The main piece is a clone of the first Solid in the block named mainId; without one the
        // snapshots stay empty.
        if (main is not Solid mainSolid)
            return result;

        var mainEntity = _eyeShotModeler.ModelEntities.GetEntityById(mainId);

        // True for main outside and inside plates, whose top views skip the 90 degree turn about
        // X. A null mainEntity fails the pattern and gives false.
        var notCutPlate = mainEntity?.SubCategory() is ComponentSubCategory.MainOutsidePlate or ComponentSubCategory.MainInsidePlate;

        //get opposite extrusion
        var opposite = !oppositeId.IsNotUsable()
            ? _eyeShotModeler.ModelBlocks.FirstOrDefault(x => x.Name == oppositeId)?.Entities.FirstOrDefault(e => e is Solid)?.Clone()
            : null;

        if (opposite is Solid oppositeSolid)
        {
            //opposite is cloned and added to cut result to make things easier
            //oppo prior to rotate
            oppositeSolid.Rotate(Utility.DegToRad(180), Vector3D.AxisZ);

            //we need to get the heigth of the gap extrusion for both main and oppo since rotating around 0,0, could potentially move the whole cut around.
            var mainGapHeight = mainEntity.GetAdditionalPropValue<double>("GapHeight");
            var oppoEntity = _eyeShotModeler.ModelEntities.GetEntityById(oppositeId);
            var oppoGapHeight = oppoEntity.GetAdditionalPropValue<double>("GapHeight");
            // For example, gap heights 5 and 7 shift the turned opposite solid up Y by 12.
            var totalGapHeight = mainGapHeight + oppoGapHeight;
            oppositeSolid.Translate(0, totalGapHeight, 0);
        }

        //thickness, when viewing the insert directly we would see two different thickness, outside and inside thickness. We should use the thinner between the 2
        var thickness = main.BoxSize.X < 30 ? main.BoxSize.X.Floor() : 30;

        //create cut planes
        var leftPlane = new Plane(new Point3D(main.BoxMin.X + thickness, -50, -50),
            Vector3D.AxisX);

        // The layer name passed with each piece tags it as left or right so ByLayerName can pick
        // each set later; a cut that fails just leaves that piece out.
        var carveResult = new EntityList();

        //cut left main 
        var leftPiece = (Solid)main.Clone();

        // Cuts a clone so main stays whole for the right cut. With BoxMin.X at 0 and width 45,
        // thickness is 30 and the left plane sits at x = 30.
        if (leftPiece.CutBy(leftPlane, true) == booleanFailureType.Succeed)
        {
            carveResult.Add(leftPiece, "LEFT_CUT_RESULT");
        }

        //cut left opposite 
        if (opposite is Solid leftOppositeSolid)
        {
            var leftOppoPiece = (Solid)leftOppositeSolid.Clone();

            if (leftOppoPiece.CutBy(leftPlane, true) == booleanFailureType.Succeed)
            {
                carveResult.Add(leftOppoPiece, "LEFT_CUT_RESULT");
            }
        }

        //cut right piece
        var rightPlane = new Plane(new Point3D(main.BoxMax.X - thickness, 50, -50),
            new Vector3D(-1, 0, 0));

        //cut main right 
        var rightPiece = (Solid)main.Clone();

        // Mirror of the left cut: the plane sits thickness in from BoxMax.X with a -X normal, so
        // width 45 from 0 puts it at x = 15.
        if (rightPiece.CutBy(rightPlane, true) == booleanFailureType.Succeed)
        {
            carveResult.Add(rightPiece, "RIGHT_CUT_RESULT");
        }

        //cut oppo right
        if (opposite is Solid oppositeSolid1)
        {
            var rightOppoPiece = (Solid)oppositeSolid1.Clone();

            if (rightOppoPiece.CutBy(rightPlane, true) == booleanFailureType.Succeed)
            {
                carveResult.Add(rightOppoPiece, "RIGHT_CUT_RESULT");
            }
        }

        //get front left view
        _design.Entities.Clear();
        // Set here because this path does not go through CreateCameraSnapshot, which is the other
        // place parallel projection is chosen.
        _design.ActiveViewport.Camera.ProjectionMode = projectionType.Parallel;
        _design.SetViewOrientation(CaseView.Left);

        // The left set gives FrontLeft from the Left orientation, TopLeft after the optional turn
        // about X, and Section from Bottom turned about X, so the section shows the left pieces.
        _design.Entities.AddRange(carveResult.ByLayerName("LEFT_CUT_RESULT"));
        _design.ZoomFit();
        result.FrontLeftSnapshot = CreateSnapshot(snapshotSize)?.ToByteArray();

        if (notCutPlate == false)
        {
            _design.RotateCamera(Vector3D.AxisX, 90);
        }

        _design.ZoomFit();
        result.TopLeftSnapshot = CreateSnapshot(snapshotSize)?.ToByteArray();

        //bottom view is not correct for plates. need to flip otherwise is worse and birds eye problem
        _design.SetViewOrientation(CaseView.Bottom);
        _design.RotateCamera(Vector3D.AxisX, 90);

        _design.ZoomFit();
        result.SectionSnapshot = CreateSnapshot(snapshotSize)?.ToByteArray();

        _design.Entities.Clear();

        //get front right view
        _design.SetViewOrientation(CaseView.Left);//left
        // The right set reuses the Left orientation, so FrontRight faces the same way as
        // FrontLeft, and TopRight again turns only for non-plate mains.
        _design.Entities.AddRange(carveResult.ByLayerName("RIGHT_CUT_RESULT"));
        _design.ZoomFit();
        result.FrontRightSnapshot = CreateSnapshot(snapshotSize)?.ToByteArray();

        if (notCutPlate == false)
        {
            _design.RotateCamera(Vector3D.AxisX, 90);
        }

        _design.ZoomFit();
        result.TopRightSnapshot = CreateSnapshot(snapshotSize)?.ToByteArray();

        // The right pieces stay in the design until the next ClearCollections.
        return result;
    }
}
