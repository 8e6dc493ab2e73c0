/*
 * Drives an Eyeshot Design control that edits one component's 3D asset. Assets come from a STEP
 * file or from a serialized byte array and end up as one root block referenced from the model's
 * entity list. Loading is asynchronous: ImportAsset and Load3dAsset start a work unit, and
 * Model_WorkCompleted finishes the import, normalizes layers and units, drops helper blocks and
 * raises AssetChanged through RaiseOnHasAssetChanged. Helper geometry lives on reserved layers and
 * blocks (TOOLSHAPE, TOOLSHAPE_REGION, DRILLING, PARENT_SNAPPING, DIMENSION_LINE), and size and
 * centre calculations filter these out. AssignModel must supply a control before most other
 * members are used, because they dereference Model without a null check.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Input;
using devDept;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Serialization;
using MathNet.Numerics;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;
using Size = MILAVEX.CaseDesigner.Models.Size;
using Color = System.Drawing.Color;
using Point3D = devDept.Geometry.Point3D;
using Vector3D = devDept.Geometry.Vector3D;
using Path = System.IO.Path;
namespace MILAVEX.CaseDesigner.Modules.ComponentManagement;

/// <summary>
/// Keeps all asset, tool shape, drilling, snapping and dimension state on the single Design control
/// set by AssignModel, plus a few flags that change how mouse input and serialization behave.
/// </summary>
public class DesignerService : IDesignerService
{
    /// <summary>
    /// Supplies the unit system used for the dimension text and for the imperial conversion in
    /// UpdateModelOutsideDimensions.
    /// </summary>
    private readonly GeneralSettings _generalSettings;

    public DesignerService(IEnumerable<ISettings> settings, ISettingsManager settingsManager)
    {
        // Saving settings can change the unit system, so the dimension entities are rebuilt with
        // new text.
        settingsManager.SettingsSaved += SettingsManagerSettingsSaved;
        _generalSettings = settings.GetByTypeOrDefault<GeneralSettings>();
    }

    public event EventHandler<object?>? EntityUnderCursorChanged;
    public event EventHandler<Vector3D>? InsertionPointChanged;
    public event EventHandler<KeyEventArgs>? KeyDown;

    public event EventHandler<string?>? AssetChanged;
    public event EventHandler<Point3D>? OnPickFace;
    /// <summary>
    /// Set before a load starts so that the completion handler can report it in AssetChanged; it is
    /// also the prefix of drilling block names.
    /// </summary>
    private string? _currentComponentId;
    private Stopwatch _sw = new();

    /// <summary>
    /// Switches MouseButtonDownHandler between reporting the clicked entity and reporting a picked
    /// point on a face.
    /// </summary>
    private bool _pickFaceModeActive;
    /// <summary>
    /// Set by imports, insertion point moves and rotations; cleared only through ResetAssetDirty.
    /// </summary>
    private bool _assetDirty;

    private void SettingsManagerSettingsSaved(object? sender, SettingsSavedEventArgs e)
    {
        UpdateModelOutsideDimensions();
    }

    /// <summary>
    /// Detaches from the previous control before attaching the new one, so events are never handled
    /// twice. IsLoaded stays false when null is passed.
    /// </summary>
    public void AssignModel(Design? model)
    {
        IsLoaded = false;

        if (Model != null)
        {
            Model.WorkCompleted -= Model_WorkCompleted;
            Model.PreviewMouseDown -= MouseButtonDownHandler;
            Model.KeyDown -= KeyDownHandler;
        }

        Model = model;
        if (Model == null)
        {
            return;
        }

        Model.WorkCompleted += Model_WorkCompleted;
        Model.PreviewMouseDown += MouseButtonDownHandler;
        Model.KeyDown += KeyDownHandler;
        // Rendered display and face-level picking; leaf assembly selection makes picks resolve to
        // the innermost entities of nested blocks.
        Model.ActiveViewport.DisplayMode = displayType.Rendered;
        Model.ActionMode = actionType.SelectVisibleByPick;
        Model.SelectionFilterMode = selectionFilterType.Face;
        Model.AssemblySelectionMode = Workspace.assemblySelectionType.Leaf;

        IsLoaded = true;
    }

    public void ClearAsset()
    {
        // Only blocks are cleared. RaiseOnHasAssetChanged then recomputes HasAsset from
        // LoadedAsset and refreshes the dimensions.
        Model.Blocks.Clear();
        RaiseOnHasAssetChanged();
    }

    /// <summary>
    /// Starts an asynchronous STEP read. The geometry arrives later in Model_WorkCompleted, which
    /// routes it through ImportFromStep, yet the dirty flag is set right away.
    /// </summary>
    public void ImportAsset(string? fileName, string? componentId)
    {
        _currentComponentId = componentId;

        ReadFileAsync? readStep = new ReadSTEP(fileName);

        if (readStep != null)
        {
            Model.StartWork(readStep);
        }

        _assetDirty = true;
    }

    public void ExportAsset(string? fileName)
    {
        if (!HasAsset)
        {
            return;
        }

        EyeShotImportExportHelper.ExportToStepFile(Model.Document, fileName);
    }

    /// <summary>
    /// Reads content written by Get3dAssetAsByteArray, with the same Asset3DSerializer, then hands
    /// the reader to the control so that Model_WorkCompleted adds the entities.
    /// </summary>
    public void Load3dAsset(byte[]? binaryContent, string? componentId)
    {
        // True when there is no control (null != false) or when the control is still busy; either
        // way nothing is loaded.
        if (Model?.IsBusy != false)
        {
            return;
        }

        // Empty or unusable content clears the current asset instead of loading.
        if (binaryContent.IsNotUsable())
        {
            ClearAsset();
            return;
        }

        ReadFile readFile = new(new MemoryStream(binaryContent), new Asset3DSerializer());
        readFile.DoWork();
        _currentComponentId = componentId;
        Model?.StartWork(readFile);
    }

    public bool AssetDirty()
    {
        return _assetDirty;
    }

    public void ResetAssetDirty()
    {
        _assetDirty = false;
    }

    /// <summary>
    /// Returns the midpoint of the model extents along one axis, ignoring helper layers; for
    /// example BoxMin.X = -10 and BoxMax.X = 50 give 20. A null axis gives 0.
    /// </summary>
    public double GetShiftedOriginValueFor(Axis? axis)
    {
        if (!axis.HasValue)
        {
            return 0;
        }

        var modelExtents = Model.Entities.Where(x => x.LayerName
            is not "TOOLSHAPE"
            and not "DRILLING"
            and not "PARENT_SNAPPING"
            and not "DIMENSION_LINE")
            .BoundingBox();

        var value = 0.0;

        if (axis == Axis.X)
        {
            value = (modelExtents.BoxMin.X + modelExtents.BoxMax.X) / 2;
        }
        else if (axis == Axis.Y)
        {
            value = (modelExtents.BoxMin.Y + modelExtents.BoxMax.Y) / 2;
        }
        else if (axis == Axis.Z)
        {
            value = (modelExtents.BoxMin.Z + modelExtents.BoxMax.Z) / 2;
        }

        return value;
    }

    /// <summary>
    /// Serializes the model to bytes. Every block name gets the prefix "code|#|", replacing any
    /// earlier prefix: with code "NEW", "OLD|#|Panel" becomes "NEW|#|Panel" and "Panel" becomes
    /// "NEW|#|Panel". The renaming happens on the live blocks, not only in the output.
    /// </summary>
    public byte[] Get3dAssetAsByteArray(string code)
    {
        if (!HasAsset || code.IsNotUsable())
        {
            return Array.Empty<byte>();
        }

        foreach (Block? block in Model.Blocks)
        {
            if (block.Name.Contains("|#|"))
            {
                var blockCode = block.Name.Split("|#|").First();
                if (blockCode != null)
                {
                    block.Name = block.Name.Replace(blockCode + "|#|", "");
                }

                block.Name = code + "|#|" + block.Name;
            }
            else
            {
                block.Name = code + "|#|" + block.Name;
            }
        }

        MemoryStream binaryContent = new();

        // Entities made non-selectable by Model_WorkCompleted become selectable only while the
        // write runs and are set back to non-selectable afterwards.
        List<Entity> entityList = Model.Entities.Where(x => !x.Selectable).ToList();
        foreach (Entity? entity in entityList)
        {
            entity.Selectable = true;
        }

        // Dimension entities are removed so that they are not written into the asset;
        // UpdateModelOutsideDimensions rebuilds them after the write.
        if (this._showDimensions)
        {
            Model.Entities.RemoveAll(x => x is LinearDim);
        }

        var model = new devDept.Eyeshot.Translators.WriteFile(new WriteFileParams(Model.Entities, Model.Layers,
                Model.Blocks, null, null, Model.LineTypes, contentType.BinaryStream, serializationType.EnginStream),
            binaryContent, new Asset3DSerializer());
        model.DoWork();

        foreach (Entity? entity in entityList)
        {
            entity.Selectable = false;
        }

        // Also rebuilds dimensions if they were removed above.
        UpdateModelOutsideDimensions();

        return binaryContent.ToArray();
    }

    /// <summary>
    /// Computes one bounding box over each entity's own box, skipping tool shape, tool shape
    /// region, drilling and dimension layers, then rounds each size to two decimals. For example,
    /// boxes (0,0,0)-(100,50,18) and (100,0,0)-(120,50,18) give 120 x 50 x 18. Without an asset it
    /// returns an empty Size.
    /// </summary>
    public Size GetAssetSize()
    {
        if (!HasAsset)
        {
            return new Size();
        }

        var pointList = new List<Point3D>();
        var entityList = Model.Entities.Where(x => x.LayerName is not "TOOLSHAPE"
                                                          and not "TOOLSHAPE_REGION"
                                                          and not "DRILLING"
                                                          and not "DIMENSION_LINE")
            .ToList();
        pointList.AddRange(entityList.Select(x => x.BoxMin));
        pointList.AddRange(entityList.Select(x => x.BoxMax));
        Utility.BoundingBox(pointList, out Point3D min, out Point3D max);

        var size = max - min;
        return new Size
        {
            X = Math.Round(size.X, 2),
            Y = Math.Round(size.Y, 2),
            Z = Math.Round(size.Z, 2)
        };
    }

    /// <summary>
    /// Parses the property string, then overwrites geometry-derived keys from the first non-helper
    /// top-level entity. Material thickness is its top Z rounded to one decimal. For braces, the
    /// offset and outside sizes are dropped and only the thickness is re-added. Other subcategories
    /// keep the parsed properties unchanged.
    /// </summary>
    public Props GetPopulatePropsFromAsset(string s, Category subCategory)
    {
        if (!HasAsset)
        {
            return new Props();
        }

        var props = s.ToProps();
        var cat = (ComponentSubCategory)subCategory.EnumValue;
        var loadedAsset = Model.Entities.Where(x =>
                x.LayerName is not "TOOLSHAPE" and not "TOOLSHAPE_REGION"
                    and not "DRILLING" and not "PARENT_SNAPPING")
            .Cast<BlockReference>()
            .FirstOrDefault();
        var materialThickness = Math.Round(loadedAsset.BoxMax.Z, 1);
        switch (cat)
        {
            case ComponentSubCategory.RightVerticalBrace:
            case ComponentSubCategory.LeftVerticalBrace:
                props.Remove("MaterialThickness");
                props.Remove("OppositeBraceOffsetY");
                props.Remove("OutsideWidth");
                props.Remove("OutsideHeight");

                props.Add("MaterialThickness", materialThickness);
                break;
            // Inside height is the absolute top Y. For an outside panel the correction is
            // BoxSize.Y - BoxMax.Y - thickness; for example 600 - 580 - 18 gives 2. Inside panels
            // always get 0.
            case ComponentSubCategory.InsidePanel or ComponentSubCategory.OutsidePanel:
                props.Remove("MaterialThickness");
                props.Remove("InsideHeight");
                props.Remove("PanelCorrection");
                props.Add("MaterialThickness", materialThickness);
                props.Add("InsideHeight", Math.Abs(Math.Round(loadedAsset.BoxMax.Y, 1)));
                if (cat == ComponentSubCategory.OutsidePanel)
                {
                    props.Add("PanelCorrection",
                        Math.Round(loadedAsset.BoxSize.Y - loadedAsset.BoxMax.Y - materialThickness, 1));
                }
                else
                {
                    var panelCorrection = 0;
                    props.Add("PanelCorrection", panelCorrection);
                }

                break;
        }

        return props;
    }

    /// <summary>
    /// Face filter plus plain pick selection; while the flag is set, clicks raise OnPickFace with
    /// the hit point instead of EntityUnderCursorChanged.
    /// </summary>
    public void StartPickFaceMode()
    {
        Model.SelectionFilterMode = selectionFilterType.Face;
        Model.ActionMode = actionType.SelectByPick;
        _pickFaceModeActive = true;
    }

    /// <summary>
    /// Restores entity filtering and visible-only picking and returns clicks to entity reporting.
    /// </summary>
    public void StopPickFaceMode()
    {
        Model.SelectionFilterMode = selectionFilterType.Entity;
        Model.ActionMode = actionType.SelectVisibleByPick;
        _pickFaceModeActive = false;
    }

    /// <summary>
    /// Changed only in RaiseOnHasAssetChanged, so AssetChanged fires exactly when this value flips.
    /// </summary>
    public bool HasAsset { get; private set; }
    private Design? Model { get; set; }

    /// <summary>
    /// True as soon as any entity sits on the PARENT_SNAPPING layer.
    /// </summary>
    public bool HasParentSnapping => GetSnapLine() != null;

    public bool HasToolShape => ToolShapeEntities.IsUsable();
    public Point3D InsertionPoint => Point3D.Origin;
    /// <summary>
    /// The asset is taken to be the first top-level entity, and only when that entity is a block
    /// reference.
    /// </summary>
    public BlockReference? LoadedAsset => Model?.Entities.FirstOrDefault() as BlockReference;

    public Entity? ToolShapeBrep => ToolShapeEntities?.ByLayerName("TOOLSHAPE").FirstOrDefault();

    /// <summary>
    /// Entities of the first block whose name contains TOOLSHAPE, or null when there is none;
    /// ToolShapeBrep and ToolShapeRegion pick from it by layer.
    /// </summary>
    public IEnumerable<Entity>? ToolShapeEntities => Model.Blocks
        .FirstOrDefault(x => x.Name.Contains("TOOLSHAPE"))?.Entities;

    public Entity? ToolShapeRegion => ToolShapeEntities?.ByLayerName("TOOLSHAPE_REGION").FirstOrDefault();

    public bool IsLoaded { get; private set; }

    /// <summary>
    /// Converts the mouse position to render coordinates; an index of -1 means nothing was hit and
    /// gives null.
    /// </summary>
    private Entity? GetEntityUnderMouseCursor(MouseEventArgs e)
    {
        var p = RenderContextUtility.ConvertPoint(Model.GetMousePosition(e));
        var index = Model.GetEntityUnderMouseCursor(p);
        return index > -1 ? Model.Entities[index] : null;
    }

    private void KeyDownHandler(object? sender, KeyEventArgs e)
    {
        KeyDown?.Invoke(this, e);
    }

    /// <summary>
    /// Runs when a started work unit finishes. Blocks are cleared first so that the new content
    /// does not mix with the previous asset. A STEP import goes through ImportFromStep and stops
    /// here on failure; any other asynchronous reader, such as the one from Load3dAsset, adds its
    /// content directly.
    /// </summary>
    private void Model_WorkCompleted(object? sender, WorkCompletedEventArgs e)
    {
        ClearAsset();

        if (e.WorkUnit is ReadSTEP readStep)
        {
            if (!ImportFromStep(readStep))
            {
                return;
            }
        }
        else if (e.WorkUnit is ReadFileAsync rf)
        {
            rf.AddTo(Model);
        }

        // Layer names are normalized inside every block and on the top-level entities, so that the
        // reserved layer names used in filters match.
        foreach (Block? block in Model.Blocks)
        {
            foreach (var entity in block.Entities)
            {
                entity.LayerName = LayerNames.ValidateLayerName(entity.LayerName);
            }
        }

        // With no top-level entities the final notification and unit conversion are skipped.
        if (Model.Entities.Count == 0)
        {
            return;
        }

        foreach (Entity? entity in Model.Entities)
        {
            // Top-level entities are made non-selectable so that picks reach the faces inside the
            // block rather than whole references.
            entity.Selectable = false;
            entity.LayerName = LayerNames.ValidateLayerName(entity.LayerName);
        }

        // Helper blocks that came in with the file are dropped by name. Names are collected into a
        // list first, because removing blocks while enumerating Model.Blocks would change the
        // collection being enumerated.
        var list = Model.Blocks.Where(x => x.Name.Contains("DRILLING")
                                           || x.Name.Contains("PARENT_SNAPPING")
                                           || x.Name.Contains("TOOLSHAPE")
                                           || x.Name.Contains("SPLIT_SNAPLINE"))
            .ToList()
            .Select(x => x.Name)
            .ToList();

        foreach (var item in list)
        {
            Model.Blocks.Remove(item);
        }

        // Units are fixed before the notification so that listeners see the converted asset.
        SetAllUnitsToMm();
        SendModelToBlink();
        RaiseOnHasAssetChanged();

    }

    /// <summary>
    /// Every block without units is marked as millimetres, and its top-level reference is swapped
    /// for a new reference carrying the old reference's transformation.
    /// </summary>
    private void SetAllUnitsToMm()
    {
        foreach (Block? block in Model.Blocks.Where(x => x.Units == linearUnitsType.NoUnits).ToList())
        {
            BlockReference br = new(block.Name);
            block.Units = linearUnitsType.Millimeters;
            BlockReference? loadedAsset = Model.Entities.Where(x => x is BlockReference br && br.BlockName == block.Name).Cast<BlockReference>().FirstOrDefault();
            if (loadedAsset != null)
            {
                br.TransformBy(loadedAsset?.Transformation);
                Model.Entities.Remove(loadedAsset);
                Model.Entities.Add(br);
            }
        }

        Model.Invalidate();
    }

    /// <summary>
    /// Adds the STEP content and scales every top-level entity to millimetres when the unit factor
    /// differs from 1; a factor of 10, for instance, turns 1 file unit into 10 mm. Returns false
    /// when there is no file path or no entities remain, which makes the caller stop.
    /// </summary>
    private bool ImportFromStep(ReadSTEP readStep)
    {
        if (readStep.FilePath.IsNotUsable())
        {
            return false;
        }

        readStep.AddTo(Model, true);
        var scaleFactor = Utility.GetUnitsToMmFactor(readStep.Units);

        if (scaleFactor != 1)
        {
            Model.Entities.Scale(scaleFactor);
        }

        // With exactly one block, the loose top-level entities are wrapped into a new root block
        // named after the file and replaced by a single reference to it, which is the shape
        // LoadedAsset expects.
        if (Model.Blocks.Count == 1)
        {
            var componentName = GetUniqueRootBlockName(readStep.FileName);

            if (componentName.IsNotUsable())
            {
                throw new Exception("Could not create a unique block name for the imported asset.");
            }

            Block model = new(componentName, linearUnitsType.Millimeters);
            model.Entities.AddRange(Model.Entities);
            Model.Blocks.Add(model);
            Model.Entities.Clear();
            Model.Entities.Add(new BlockReference(componentName));
        }

        if (Model.Entities.IsNotUsable())
        {
            return false;
        }

        Model.Invalidate();

        return true;
    }

    /// <summary>
    /// Builds the name from the file name without extension, trimmed, with spaces turned into
    /// underscores, so "Side Panel.step" gives "Side_Panel". Suffixed variants are tried when the
    /// name is taken; null comes back when none is free, and ImportFromStep turns that into an
    /// exception.
    /// </summary>
    private string? GetUniqueRootBlockName(string fileName)
    {
        var result = Path.GetFileNameWithoutExtension(fileName).Trim().Replace(' ', '_');

        if (!Model.Blocks.Contains(result))
        {
            return result;
        }

        var counter = 1;
        for (var i = 1; i < 100; i++)
        {
            result += $"-{counter}";
            if (!Model.Blocks.Contains(result))
            {
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Outside pick-face mode, reports the clicked entity's EntityData, or null for empty space. In
    /// pick-face mode it finds the item under the cursor and the closest triangle point on it, and
    /// raises OnPickFace only when that search returns a positive result.
    /// </summary>
    private void MouseButtonDownHandler(object? sender, MouseButtonEventArgs e)
    {
        var entity = GetEntityUnderMouseCursor(e);

        if (_pickFaceModeActive == false)
        {
            EntityUnderCursorChanged?.Invoke(this, entity?.EntityData);
            return;
        }

        var p = RenderContextUtility.ConvertPoint(Model.GetMousePosition(e));
        SelectedItem? item = Model.GetItemUnderMouseCursor(p);

        if (item == null)
        {
            return;
        }

        if (Model.FindClosestTriangle(item, p, out Point3D intersectionPoint, out int triangleTag) > 0)
        {
            OnPickFace?.Invoke(this, intersectionPoint);
        }
    }

    /// <summary>
    /// Notifies only on a transition: the current component id when an asset appears, null when it
    /// disappears. Dimensions are refreshed on every call.
    /// </summary>
    private void RaiseOnHasAssetChanged()
    {
        var hasService = LoadedAsset != null;
        if (HasAsset != hasService)
        {
            HasAsset = hasService;
            AssetChanged?.Invoke(this, HasAsset ? _currentComponentId : null);
        }

        UpdateModelOutsideDimensions();
    }

    /// <summary>
    /// Moves every top-level entity except the parent snapping and tool shape layers by the vector
    /// from the asset's insertion point to the new point; from (0,0,0) to (10,0,5) the vector is
    /// (10,0,5). Drillings and dimension lines move along. Listeners receive the vector, not the
    /// point, and an asset must be loaded.
    /// </summary>
    public void UpdateInsertionPoint(Point3D newInsertionPoint)
    {
        var modelEntities = Model.Entities.Where(x => x.LayerName != "PARENT_SNAPPING" && x.LayerName != "TOOLSHAPE").ToList();
        var translationVector = new Vector3D(LoadedAsset.InsertionPoint, newInsertionPoint);
        modelEntities.AsEntityList().Translate(translationVector);
        InsertionPointChanged?.Invoke(this, translationVector);
        Model.Entities.Regen();
        Model.Invalidate();
        _assetDirty = true;
    }

    /// <summary>
    /// Rotates every top-level entity, helpers included, by 90° about the chosen axis through the
    /// origin; for X the axis vector is (1,0,0).
    /// </summary>
    public void RotateAsset(Axis axis)
    {
        var vector = new Vector3D
        {
            X = axis == Axis.X ? 1 : 0,
            Y = axis == Axis.Y ? 1 : 0,
            Z = axis == Axis.Z ? 1 : 0
        };
        Model.Entities.AsEntityList()
            .Rotate(Utility.DegToRad(90), vector, Point3D.Origin);
        Model.Entities.Regen();
        Model.Invalidate();
        _assetDirty = true;
    }

    /// <summary>
    /// Builds the tool shape from explicit values, then regenerates and redraws.
    /// </summary>
    public void AddToolShape(Size3D size, Point3D insertionPoint, string cornerRadii)
    {
        CreateToolShapeEntity(size, insertionPoint, cornerRadii);

        Model.Entities.Regen();
        Model.Invalidate();
    }

    /// <summary>
    /// Same as the other overload, with size, position and corner radii read from the ToolShape
    /// record.
    /// </summary>
    public void AddToolShape(ToolShape toolShape)
    {
        var size = new Size3D(toolShape.SizeX, toolShape.SizeY, toolShape.SizeZ);
        var insertionPoint = new Point3D(toolShape.InsertionX, toolShape.InsertionY, toolShape.InsertionZ);

        CreateToolShapeEntity(size, insertionPoint, toolShape.CornerRadii);

        Model.Entities.Regen();
        Model.Invalidate();
    }

    /// <summary>
    /// Replaces any existing tool shape. A zero size on any axis only removes the old one. The size
    /// is rounded to one decimal. An X by Y rectangle region is filleted, then extruded by Z into a
    /// semi-transparent solid on TOOLSHAPE; the region stays hidden on TOOLSHAPE_REGION. Both live
    /// in one TOOLSHAPE block referenced from the model and are finally centred on the insertion
    /// point.
    /// </summary>
    public void CreateToolShapeEntity(Size3D size, Point3D insertionPoint, string cornerRadii)
    {
        ClearToolShape();

        if (size.X == 0 || size.Y == 0 || size.Z == 0)
        {
            return;
        }

        Model.Layers.TryAdd(new Layer("TOOLSHAPE"));
        Model.Layers.TryAdd(new Layer("TOOLSHAPE_REGION"));

        size = EyeShotModelingExtensions.Round(size, 1);

        var region = Region.CreateRectangle(Plane.XY, size.X, size.Y);

        if (region.ContourList.FirstOrDefault() is not CompositeCurve cc)
        {
            return;
        }

        var extrusionLength = size.Z;
        // The contour stores the extrusion length as invariant text, for example "12.5", and the
        // region and the solid share one new GUID in EntityData.
        cc.EntityData = extrusionLength.ToString(CultureInfo.InvariantCulture);
        region.EntityData = Guid.NewGuid().ToString();

        TryAddFillets(size, cornerRadii, cc);

        Block? toolShapeBlock = new("TOOLSHAPE", linearUnitsType.Millimeters);
        Model.Blocks.TryAdd(toolShapeBlock);

        region.Visible = false;
        var solid = region.ExtrudeAsSolid(extrusionLength, 0.2);
        solid.EntityData = region.EntityData.ToString();
        toolShapeBlock.Entities.Add(solid, "TOOLSHAPE", Color.FromArgb(120, Color.LightGreen));
        toolShapeBlock.Entities.Add(region, "TOOLSHAPE_REGION");

        BlockReference toolShapeBlockReference = new(toolShapeBlock.Name);
        Model.Entities.Add(toolShapeBlockReference, "TOOLSHAPE");

        UpdateToolShapeInsertionPoint(insertionPoint);
    }

    /// <summary>
    /// Fillets are applied only when every side is longer than the sum of the two radii at its
    /// ends. On a 100 x 40 rectangle, radii of 10 at each corner pass (100 &gt; 20, 40 &gt; 20),
    /// while 25 at both left corners fail (40 &gt; 50 is false).
    /// </summary>
    private static void TryAddFillets(Size3D size, string cornerRadii, CompositeCurve compositeCurve)
    {
        var (topLeft, topRight, bottomRight, bottomLeft) = cornerRadii.ToCornerRadiusTuple();
        if (size.X > topLeft + topRight && size.X > bottomLeft + bottomRight && size.Y > topLeft + bottomLeft && size.Y > topRight + bottomRight)
        {
            ApplyCornerRadiiOnCompositeCurve(ref compositeCurve, cornerRadii);
        }
    }

    /// <summary>
    /// Walks the first four contour curves in the corner order br, tr, tl, bl, keeps each curve
    /// and, after it, inserts the fillet arc to the next curve, tagged with its corner key. This
    /// relies on the curve list starting with the rectangle edges in that order. When all radii are
    /// zero the contour is left unchanged.
    /// </summary>
    private static void ApplyCornerRadiiOnCompositeCurve(ref CompositeCurve cc, string cornerRadii)
    {
        var (topLeft, topRight, bottomRight, bottomLeft) = cornerRadii.ToCornerRadiusTuple();
        if (bottomRight + topRight + topLeft + bottomLeft == 0)
        {
            return;
        }

        Dictionary<string, int> radiiDictionary = new() { { "br", bottomRight }, { "tr", topRight }, { "tl", topLeft }, { "bl", bottomLeft } };
        var newCurveList = new List<ICurve>();
        Arc? arc = null;
        for (var index = 0; index < radiiDictionary.Count; index++)
        {
            newCurveList.Add(cc.CurveList[index]);
            var radius = radiiDictionary.ElementAt(index);
            if (radius.Value == 0)
            {
                continue;
            }

            // The last edge is filleted against the first one, closing the loop.
            var nextCurveIndex = index == radiiDictionary.Count - 1 ? 0 : index + 1;
            if (Curve.Fillet(cc.CurveList[index], cc.CurveList[nextCurveIndex], radius.Value, false, false, true, true, out arc))
            {
                arc.EntityData = radius.Key;
                newCurveList.Add(arc);
            }
        }

        // The merged list replaces the contour's curves, so the change shows on the curve object
        // passed in by TryAddFillets.
        Curve.Merge(newCurveList);
        cc.CurveList = newCurveList;
    }

    /// <summary>
    /// Removes every block whose name contains TOOLSHAPE and redraws only when the call reports a
    /// positive count.
    /// </summary>
    public void ClearToolShape()
    {
        if (Model.Blocks.Reduce(x => x.Name.Contains("TOOLSHAPE")) > 0)
        {
            Model.Invalidate();
        }
    }

    /// <summary>
    /// Moves all tool shape entities inside the block so that the centre of the TOOLSHAPE solid
    /// lands on the new point; a centre at (50,20,6) moved to the origin gives the vector
    /// (-50,-20,-6).
    /// </summary>
    public void UpdateToolShapeInsertionPoint(Point3D newInsertionPoint)
    {
        if (ToolShapeEntities.IsNotUsable())
        {
            return;
        }

        var translationVector = new Vector3D(EyeShotModelingExtensions.Center(ToolShapeEntities.ByLayerName("TOOLSHAPE").First()), newInsertionPoint);
        foreach (var entity in ToolShapeEntities)
        {
            entity.Translate(translationVector);
        }

        Model.Entities.Regen();
        Model.Invalidate();
    }

    /// <summary>
    /// Each tool shape entity turns by -90° about the chosen axis through its own centre, so the
    /// solid and the region each rotate in place.
    /// </summary>
    public void RotateToolShape(Axis axis)
    {
        if (ToolShapeEntities.IsNotUsable())
        {
            return;
        }

        var vector = new Vector3D
        {
            X = axis == Axis.X ? 1 : 0,
            Y = axis == Axis.Y ? 1 : 0,
            Z = axis == Axis.Z ? 1 : 0
        };

        foreach (var entity in ToolShapeEntities)
        {
            entity.Rotate(Utility.DegToRad(-90), vector, EyeShotModelingExtensions.Center(entity));
        }

        Model.Entities.Regen();
        Model.Invalidate();
    }

    /// <summary>
    /// Regions are excluded, so the tool shape region stays hidden whatever value is passed.
    /// </summary>
    public void SetToolShapeVisibility(bool value)
    {
        if (ToolShapeEntities.IsNotUsable())
        {
            return;
        }

        foreach (var entity in ToolShapeEntities.Where(x => x is not Region))
        {
            entity.Visible = value;
        }
        Model.Entities.Regen();
        Model.Invalidate();
    }

    /// <summary>
    /// The DRILLING layer is ensured even when a zero or negative diameter makes the method stop.
    /// The block is named "componentId|#|DRILLING_tag", using the same separator as the prefixes
    /// written by Get3dAssetAsByteArray. The Drilling record is attached to the block as CustomData
    /// and to the reference as EntityData, which GetDrillings and SelectDrilling read back.
    /// </summary>
    private void AddDrilling(Drilling drilling)
    {
        Model.Layers.TryAdd(new Layer("DRILLING"));
        if (drilling.Diameter <= 0)
        {
            return;
        }

        var dirAxis = drilling.DirectionalAxis.ToVector3D();
        var start = InsertionPoint + new Point3D(drilling.X, drilling.Y, drilling.Z) + dirAxis * 20;
        var blockName = $"{_currentComponentId}|#|DRILLING_{drilling.Tag}";
        Block drillingBlock = new(blockName, linearUnitsType.Millimeters) { CustomData = drilling };
        var drillingConvertedToBrep = GetDrillingAsBrep(drilling);

        drillingBlock.Entities.Add(drillingConvertedToBrep, "DRILLING", Color.FromArgb(120, Color.Yellow));
        Model.Blocks.TryAdd(drillingBlock);

        BlockReference drillingBlockReference = new(blockName) { EntityData = drilling, Visible = true };
        Model.Entities.Add(drillingBlockReference, "DRILLING");

        Model.Invalidate();
        Model.Refresh();
    }

    /// <summary>
    /// Builds a cylinder of radius Diameter / 2 and height -20 (for diameter 8, radius 4), turns it
    /// for the drilling direction, then moves it to the drilling's X, Y, Z. X+ turns 90° about -Y,
    /// X- about +Y, Y+ about +X, Y- about -X and Z+ 180° about +X; any other direction keeps the
    /// unrotated cylinder.
    /// </summary>
    private static Brep GetDrillingAsBrep(Drilling drilling)
    {
        Vector3D? vector = null;
        var addition = 90;
        switch (drilling.DirectionalAxis.ToString())
        {
            case "X+":
                vector = Vector3D.AxisMinusY;
                break;
            case "X-":
                vector = Vector3D.AxisY;
                break;
            case "Y+":
                vector = Vector3D.AxisX;
                break;
            case "Y-":
                vector = Vector3D.AxisMinusX;
                break;
            case "Z+":
                vector = Vector3D.AxisX;
                addition = 180;
                break;
        }

        var drillingConvertedToBrep = Brep.CreateCylinder(drilling.Diameter / 2, -20, 0.002);
        drillingConvertedToBrep.EntityData = drilling;

        if (vector != null)
        {
            drillingConvertedToBrep.Rotate(Utility.DegToRad(addition), vector);
        }

        drillingConvertedToBrep.Translate(drilling.X, drilling.Y, drilling.Z);
        return drillingConvertedToBrep;
    }

    /// <summary>
    /// Matches blocks whose name contains both DRILLING and the drilling's tag.
    /// </summary>
    public void RemoveDrilling(Drilling drilling)
    {
        if (Model.Blocks.Reduce(x => x.Name.Contains("DRILLING") && x.Name.Contains(drilling.Tag)) > 0)
        {
            Model.Invalidate();
        }
    }

    public void RemoveDrillings()
    {
        if (Model.Blocks.Reduce(x => x.Name.Contains("DRILLING")) > 0)
        {
            Model.Invalidate();
        }
    }

    /// <summary>
    /// Shows or hides the top-level drilling references and redraws.
    /// </summary>
    public void SetDrillingsVisibility(bool value)
    {
        var lst = Model.Entities.ByLayerName("DRILLING");
        if (lst == null)
        {
            return;
        }

        lst.ToList().ForEach(dr => { dr.Visible = value; });
        Model.Refresh();
    }

    /// <summary>
    /// Removing first makes a drilling with an existing tag be replaced rather than duplicated;
    /// without an asset nothing happens.
    /// </summary>
    public void AddOrUpdateSelectedDrilling(Drilling drilling)
    {
        if (!HasAsset)
        {
            return;
        }

        RemoveDrilling(drilling);
        AddDrilling(drilling);
    }

    /// <summary>
    /// Returns the Drilling record stored on each DRILLING-layer entity. An entity without one gets
    /// a record built from its geometry (centre X and Y, top Z, diameter 5.5, new GUID tag), which
    /// is stored back so that later calls return the same tag.
    /// </summary>
    public IEnumerable<Drilling> GetDrillings()
    {
        var drillingList = new List<Drilling>();
        var drillings = Model.Entities.ByLayerName("DRILLING");
        foreach (var drilling in drillings)
        {
            if (drilling.EntityData is Drilling drillingFromEntityData)
            {
                drillingList.Add(drillingFromEntityData);
            }
            else
            {
                Drilling newDrilling = new()
                {
                    X = EyeShotModelingExtensions.Center(drilling).X,
                    Y = EyeShotModelingExtensions.Center(drilling).Y,
                    Z = drilling.BoxMax.Z,
                    Diameter = 5.5,
                    Tag = Guid.NewGuid().ToString(),
                };
                drilling.EntityData = newDrilling;
                drillingList.Add(newDrilling);
            }
        }

        return drillingList;
    }

    /// <summary>
    /// Clears the selection of every drilling, then selects the one whose stored Drilling tag, or
    /// whose plain string data, equals the given tag. Passing null only clears the selection.
    /// </summary>
    public void SelectDrilling(Drilling? drilling)
    {
        var drillings = Model.Entities.ByLayerName("DRILLING");
        foreach (var dr in drillings)
        {
            dr.Selected = false;
        }

        if (drilling != null)
        {
            var item = drillings.FirstOrDefault(x => x.EntityData is Drilling dr && dr.Tag == drilling.Tag || x.EntityData is string sdata && sdata == drilling.Tag);
            if (item != null)
            {
                item.Selected = true;
            }
        }

        Model.Invalidate();
        Model.Refresh();
    }

    /// <summary>
    /// Replaces the snapping plane with a thin box 20 wider than the model and 100 deep, centred on
    /// the origin; a model 400 wide gives a 420 box spanning -210 to 210. For X or Y it turns 90°
    /// so its thin side faces that axis, then moves to Value along it; for Z it stays flat and
    /// moves up to Value.
    /// </summary>
    public void AddOrUpdateParentSnapping(ParentSnapping parentSnapping)
    {
        RemoveParentSnapping();
        var snapLine = Solid.CreateBox(Model.Entities.BoxSize.X + 20, 100, 0.01);
        snapLine.Translate(snapLine.BoxSize.X * -0.5, snapLine.BoxSize.Y * -0.5, 0);
        if (parentSnapping.Axis == Axis.X)
        {
            snapLine.Rotate(Utility.DegToRad(90), Vector3D.AxisY);
            snapLine.Translate(parentSnapping.Value, 0, 0);
        }

        if (parentSnapping.Axis == Axis.Y)
        {
            snapLine.Rotate(Utility.DegToRad(90), Vector3D.AxisX);
            snapLine.Translate(0, parentSnapping.Value, 0);
        }

        if (parentSnapping.Axis == Axis.Z)
        {
            snapLine.Translate(0, 0, parentSnapping.Value);
        }

        Model.Entities.Add(snapLine, "PARENT_SNAPPING", Color.FromArgb(60, Color.Magenta));
    }

    /// <summary>
    /// Removes the snapping plane entities and redraws only when the call reports a positive count.
    /// </summary>
    public void RemoveParentSnapping()
    {
        if (Model.Entities.Reduce(x => x.LayerName == "PARENT_SNAPPING") > 0)
        {
            Model.Invalidate();
        }
    }

    /// <summary>
    /// Null when there is no control or no entity on the PARENT_SNAPPING layer.
    /// </summary>
    private Entity? GetSnapLine()
    {
        var results = Model?.Entities.ByLayerName("PARENT_SNAPPING");
        return results?.FirstOrDefault();
    }

    public void SetParentSnappingVisibility(bool value)
    {
        var entity = GetSnapLine();
        if (entity == null)
        {
            return;
        }

        entity.Visible = value;
        Model.Invalidate();
    }

    /// <summary>
    /// Rounds to one decimal and formats with the current culture, then appends the length
    /// abbreviation when settings exist; 120.46 becomes "120.5" plus the abbreviation.
    /// </summary>
    string UnitDimensionString(double value)
    {
        var result = $"{Math.Round(value, 1)}";
        if (_generalSettings == null)
        {
            return result;
        }

        result += " " + UnitSets.Length.GetAbbreviation(_generalSettings.UnitSystem);
        return result;
    }

    /// <summary>
    /// Also read by Get3dAssetAsByteArray to strip dimensions before serializing.
    /// </summary>
    private bool _showDimensions;

    /// <summary>
    /// Null toggles the current state; true or false sets it.
    /// </summary>
    public void SetOrToggleDimensionsVisibility(bool? value)
    {
        this._showDimensions = value ?? !_showDimensions;
        this.UpdateModelOutsideDimensions();
    }

    /// <summary>
    /// Rebuilds the three outside dimensions from the bounding box of the visible Default-layer
    /// entities. Old dimensions are always removed first so that calls never stack them. A zero or
    /// non-finite diagonal, as with no visible Default entities, leaves no dimensions.
    /// </summary>
    private void UpdateModelOutsideDimensions()
    {
        if (Model == null)
        {
            return;
        }

        Model.Entities.RemoveAll(x => x is LinearDim);

        if (!_showDimensions)
        {
            Model.Invalidate();
            return;
        }

        var extents = Model.Entities.ByLayerName("Default").VisibleOnly().BoundingBox();
        if (extents.Size.Diagonal == 0 || !extents.Size.Diagonal.IsFinite())
        {
            return;
        }

        Point3D topLeftPoint = extents.BoxMin;
        Point3D topRightPoint = new Point3D(extents.BoxMax.X, extents.BoxMin.Y, extents.BoxMin.Z);
        Point3D bottomRightPoint = new Point3D(extents.BoxMax.X, extents.BoxMax.Y, extents.BoxMin.Z);
        Point3D bottomLeftPoint = extents.BoxMax;
        var lengthAsDouble = extents.Size.X;
        var widthAsDouble = extents.Size.Y;
        var heightAsDouble = extents.Size.Z;
        // Only the label values are converted; the dimension geometry stays in model units.
        if (_generalSettings.UnitSystem == UnitSystem.Imperial)
        {
            lengthAsDouble = UnitSets.Length.ToImperial(lengthAsDouble);
            widthAsDouble = UnitSets.Length.ToImperial(widthAsDouble);
            heightAsDouble = UnitSets.Length.ToImperial(heightAsDouble);
        }

        var lengthPlane = Plane.XY;
        lengthPlane.Origin = topLeftPoint;
        // The X dimension runs along the lower X edge and sits 30 below the minimum Y.
        Point3D lengthHeight = new Point3D(0, extents.BoxMin.Y - 30, extents.BoxMin.Z);
        var lengthAsDim = new LinearDim(lengthPlane, topLeftPoint, topRightPoint, lengthHeight, 10)
        {
            TextOverride = UnitDimensionString(lengthAsDouble),
            Precision = 1,
            TextColor = DesignerColors.X,
            TextColorMethod = colorMethodType.byEntity,
            Color = DesignerColors.X,
            ColorMethod = colorMethodType.byEntity,
            EntityData = "DIM",
            Selectable = false,
            LayerName = "DIMENSION_LINE"
        };
        Model.Entities.Add(lengthAsDim);

        // The Y dimension runs along the maximum-X edge and sits 30 past it; its plane is flipped
        // about Y.
        lengthHeight = new Point3D(extents.BoxMax.X + 30, 0, extents.BoxMin.Z);
        var widthPlane = Plane.YX;
        widthPlane.Origin = topRightPoint;
        widthPlane.Rotate(Utility.DegToRad(180), Vector3D.AxisY);
        var widthAsDim = new LinearDim(widthPlane, topRightPoint, bottomRightPoint, lengthHeight, 10)
        {
            TextOverride = UnitDimensionString(widthAsDouble),
            Precision = 1,
            TextColor = DesignerColors.Y,
            TextColorMethod = colorMethodType.byEntity,
            Color = DesignerColors.Y,
            ColorMethod = colorMethodType.byEntity,
            EntityData = "DIM",
            Selectable = false,
            LayerName = "DIMENSION_LINE"
        };
        Model.Entities.Add(widthAsDim);

        // The Z dimension runs from the maximum X/Y corner up to BoxMax and sits 30 past the
        // maximum X.
        lengthHeight = new Point3D(extents.BoxMax.X + 30, extents.BoxMax.Y, 0);
        var heightPlane = Plane.ZX;
        heightPlane.Origin = extents.BoxMax;
        heightPlane.Rotate(Utility.DegToRad(180), Vector3D.AxisZ);
        var heightAsDim = new LinearDim(heightPlane, bottomRightPoint, bottomLeftPoint, lengthHeight, 10)
        {
            TextOverride = UnitDimensionString(heightAsDouble),
            Precision = 1,
            TextColor = DesignerColors.Z,
            TextColorMethod = colorMethodType.byEntity,
            Color = DesignerColors.Z,
            ColorMethod = colorMethodType.byEntity,
            EntityData = "DIM",
            Selectable = false,
            LayerName = "DIMENSION_LINE"
        };

        Model.Entities.Add(heightAsDim);
        Model.Invalidate();
    }

    internal void SendModelToBlink(bool clearFirst = true)
    {
    }

    void CreateExtrusion(Brep originalBrep, double length)
    {
        var section = originalBrep.Section(Plane.YZ, 0.001);
        Region secreg = new(section);

        secreg.ExtrudeAsSolid(length, 0, 0, 1).Translate(-length * 0.5, 1, 1);
    }
}
