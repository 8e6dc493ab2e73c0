using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Serialization;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ModelRenderer;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using Prism.Modularity;
using Entities = MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Tests.ModelRenderer;

/// <summary>
/// The modeling services as ModelRendererModule.RegisterTypes registers them (its dialog views need WPF and stop it after
/// the services), on a document made from a template: front (P1), back (P2) and bottom (B1) panels 400 x 300 x 3 scaled
/// to the Width parameter, and a latch (L1) on the front panel. The design surface view model and the renderer control
/// are WPF: the tests call the services they call.
/// </summary>
[Collection(AppServices.Collection)]
public class ModelRendererTests
{
    private readonly AppServices _app;
    private readonly IDocumentManagerService _documents;
    private readonly IEyeShotModeler _modeler;

    public ModelRendererTests()
    {
        // The modeler raises its change events on the context it is made on.
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        _app = AppServices.Create(register: r =>
        {
            try { ((IModule)new ModelRendererModule(null!)).RegisterTypes(r); }
            catch (FileNotFoundException) { }
        });
        using (var db = _app.Resolve<Func<CaseDesignerModel>>()())
        {
            db.Categories.AddRange(TestRows.Category(1, ComponentCategory.Panels), TestRows.Category(2, ComponentCategory.Latches), TestRows.Category(3, ComponentCategory.Fasteners),
                TestRows.Category(4, ComponentCategory.Padding), TestRows.Category(5, ComponentCategory.CastorBoards), TestRows.Category(6, ComponentCategory.Wheels),
                TestRows.Category(7, ComponentSubCategory.CastorBoardFull), TestRows.Category(8, ComponentSubCategory.CastorPlaceHolder), TestRows.Category(9, ComponentSubCategory.SurfaceCastor),
                TestRows.Category(10, ComponentSubCategory.CastorBoardMountingPlate));
            db.Binaries.AddRange(Asset(1, 100, 100, 3, true), Asset(2, 20, 10, 5), Asset(3, 2, 2, 6), Asset(4, 100, 100, 10, true), Asset(5, 60, 60, 20), Asset(6, 100, 100, 10, true));
            db.Components.AddRange(Component(1, "PNL-1", 1, 1, Operation3D.Scale, """{"Axis":"Y","Value":80}"""), Component(2, "PNL-2", 1, 1, Operation3D.Scale),
                Component(3, "LAT-1", 2, 2), Component(4, "LAT-2", 2, 2, snap: """{"Axis":"Y","Value":5}"""),
                // The default rivet (ConstructionSettings.DefaultRivetCode) that components fall back to.
                Component(5, "SG-91510GE", 3, 3), Component(6, "PAD-1", 4, 6, Operation3D.Scale), Component(7, "PAD-2", 4, 6, Operation3D.Scale),
                Component(8, "CB-1", 5, 4, Operation3D.Scale, subCategoryId: 7), Component(9, "WPH2_6C6D925D35654BAFA098D23FDB7EC687", 6, 5, subCategoryId: 8),
                Component(10, "CST-1", 6, 5, subCategoryId: 9), Component(11, "MP-1", 5, 5, subCategoryId: 10));
            db.Templates.Add(new Entities.Template("Case")
            {
                Id = 1,
                Parameters = """[{"Name":"Width","Value":400,"AssembleModelOnChange":true},{"Name":"InsideWidth","Value":400},{"Name":"InsideHeight","Value":300},{"Name":"InsideDepth","Value":300}]""",
                Components = """
                    [{"code":"PNL-1","UniqueReference":"P1","ParentReference":"Front","Size":{"X":"F@Width","Y":300,"Z":3}},
                     {"code":"PNL-1","UniqueReference":"P2","ParentReference":"Back","Size":{"X":"F@Width","Y":300,"Z":3}},
                     {"code":"PNL-1","UniqueReference":"B1","ParentReference":"Bottom","Size":{"X":"F@Width","Y":300,"Z":3}},
                     {"code":"LAT-1","UniqueReference":"L1","ParentReference":"P1","Position":{"X":50,"Y":40,"Z":0}}]
                    """,
            });
            db.SaveChanges();
        }
        _documents = _app.Resolve<IDocumentManagerService>();
        Assert.Equal(LoadDocumentResult.Success, _documents.NewDocumentAsync(1).Result);
        _modeler = _app.Resolve<IEyeShotModeler>();
        _app.Resolve<ICaseAssemblyRenderService>().RenderModel(_documents.ActiveDocument!).Wait();
    }

    private static Entities.Component Component(int id, string code, int categoryId, int assetId, Operation3D operation = Operation3D.None, string? snap = null, int? subCategoryId = null)
    {
        var entity = Entities.Component.Create(id, code, true, code, operation3d: (int)operation, movable: true, deletable: true, rotatable: true, defaultbaseprice: 10);
        (entity.Description, entity.CategoryId, entity.SubCategoryId, entity.Asset3DId, entity.ParentSnapPoint) = (code, categoryId, subCategoryId, assetId, snap);
        (entity.Size, entity.AllowedParents) = ("""{"X":100,"Y":100,"Z":10}""", """{"Categories":[1]}""");
        return entity;
    }

    // A component's 3D asset as the stand-in writes it: a box centred on the origin in X and Y, in the root block or (for
    // scaled components) in a block the root block places.
    private static Entities.Binary Asset(int id, double x, double y, double z, bool scaled = false)
    {
        var box = Solid.CreateBox(x, y, z);
        box.Translate(-x / 2, -y / 2);
        var blocks = scaled ? new BlockKeyedCollection { new Block("RootBlock", [new BlockReference($"GEOMETRY{id}")]), new Block($"GEOMETRY{id}", [box]) } : [new Block("RootBlock", [box])];
        using var stream = new MemoryStream();
        new WriteFile(new WriteFileParams([], new LayerKeyedCollection(), blocks, null, null, null, contentType.BinaryStream, serializationType.EnginStream), stream, new Asset3DSerializer()).DoWork();
        return new(id, stream.ToArray(), "cd3d") { Description = "asset" };
    }

    private BlockReference Entity(string id) => (BlockReference)_modeler.ModelEntities.ById(id)!;

    private BlockReference Single(string componentId) => (BlockReference)_modeler.ModelEntities.Single(x => x.ComponentId() == componentId);

    private IEntityInteractable Interactable<T>() => (IEntityInteractable)_app.Resolve<T>()!;

    // As the design surface places a picked component: the first interactable that places it ends the search.
    private async Task<Entity?> AddAsync(string code, string parentId, double x, double y)
    {
        foreach (var interactable in _app.Resolve<IEnumerable<IEntityInteractable>>())
            if (await interactable.AddAsync(code, parentId, new Point2D(x, y)) is { } entity) return entity;
        return null;
    }

    [Fact]
    public void DocumentFromTemplateIsRebuiltWithItsComponentsPlacedOnTheirParents()
    {
        Assert.Equal(["B1", "L1", "P1", "P2"], _modeler.ModelEntities.Ids().Order());
        var panel = Entity("P1");
        Assert.Equal("P1", Entity("L1").ParentReference());
        Assert.Equal(400, panel.BoxSize.X, 3);
        // At its position on the panel's outer face (the panel is 3 thick).
        Assert.Equal(panel.Transformation * new Point3D(50, 40, 3), Entity("L1").InsertionPoint);
        Assert.NotEqual(Entity("P2").Transformation.Matrix, panel.Transformation.Matrix);
    }

    [Fact]
    public async Task ChangedDimensionReassemblesTheModelInTheNewSize()
    {
        // What the design surface hands the document manager (its rebuild starts with RenderModel).
        var render = _app.Resolve<ICaseAssemblyRenderService>();
        _documents.RenderModelCallback = render.RenderModel;

        await _documents.SetParameterValueAsync("Width", 500.0);

        Assert.Equal(500, Entity("P1").BoxSize.X, 3);
        Assert.Equal(500, _documents.ActiveDocument!.CaseComponents.Single(c => c.UniqueReference == "P1").Size.X);
    }

    [Fact]
    public async Task ExchangedPanelMaterialKeepsItsPlaceAndIsRecordedInTheDocument()
    {
        var place = Entity("P1").Transformation.Matrix;

        foreach (var interactable in _app.Resolve<IEnumerable<IEntityInteractable>>())
            await interactable.ExchangeAsync("P1", "PNL-2");

        Assert.Equal("PNL-2", Entity("P1").ComponentId());
        Assert.Equal(place, Entity("P1").Transformation.Matrix);
        Assert.Contains(_documents.ActiveDocument!.AlteredTemplateComponents, x => x.UniqueReference == "P1" && x.ComponentId == "PNL-2");
    }

    [Theory]
    [InlineData("LAT-1", 20)]
    // PNL-1 snaps at local Y 80 and LAT-2 at its own Y 5, so that latch is moved to Y 75 on the panel.
    [InlineData("LAT-2", 75)]
    public async Task HardwareIsAddedOnTheClickedPanelAndSnapsOntoItsSnapPlane(string code, double y)
    {
        var latch = await AddAsync(code, "P1", 100, 20);

        Assert.NotNull(latch);
        Assert.Equal("P1", latch.ParentReference());
        Assert.Equal(Entity("P1").Transformation * new Point3D(100, y, 3), ((BlockReference)latch).InsertionPoint);
    }

    // Hiding is kept by the renderer control and is left out.
    [Fact]
    public async Task CenteredHardwareMovesToItsPanelsCentreInTheView()
    {
        Assert.True(await Interactable<IHardwareService>().CenterOnParent("L1", Orientation.Horizontal));

        // In the front view's 2D coordinates the latch (at 50, 40 on the panel) now stands at the panel's centre across.
        Assert.Equal(Entity("P1").Center2D().X, Entity("L1").InsertionPoint2D().X, 1);
        Assert.Equal(Entity("P1").Transformation * new Point3D(0, 40, 3), Entity("L1").InsertionPoint);
    }

    [Fact]
    public async Task EditedEntityIsRotatedAndRemoved()
    {
        var hardware = Interactable<IHardwareService>();

        // Hardware turns about its default axis (-Z), kept as the component's vector rotation.
        Assert.True(await hardware.RotateAsync("L1", 90));
        Assert.Equal(new VectorRotation(Vector3D.AxisMinusZ, 90), Entity("L1").CaseComponent().VectorRotation);
        Assert.True(await hardware.RemoveAsync("L1"));
        Assert.Null(_modeler.ModelEntities.ById("L1"));
    }

    [Fact]
    public async Task PaddingIsAddedOnAPanelAndAPresetReplacesIt()
    {
        var paddingService = _app.Resolve<IPaddingService>();
        var padding = await paddingService.AddPaddingForPanelAsync("P1", "PAD-1");
        Assert.Equal(("P1", "PAD-1"), (padding.ParentReference(), padding.ComponentId()));

        var preset = new Preset(1, "preset", [new PresetComponent { ParentReference = "P2", ComponentId = "PAD-2" }], new TemplateParameters(), "Padding", 1, []);
        Assert.True(await paddingService.ApplyPresetAsync(preset));

        var paddings = _modeler.ModelEntities.ByCategory(ComponentCategory.Padding, false).ToList();
        Assert.Equal(("P2", "PAD-2"), (Assert.Single(paddings).ParentReference(), paddings[0].ComponentId()));
        // Sized to the panel's face in the back view (the panel lies in the XY plane).
        var (panel, pad) = (Entity("P2").BoxSize, paddings[0].BoxSize);
        Assert.Equal((Math.Round(panel.X), Math.Round(panel.Y)), (Math.Round(pad.X), Math.Round(pad.Y)));
    }

    [Fact]
    public async Task CastorBoardOnABottomPanelTakesCastorsOnItsPlaceholders()
    {
        await Interactable<ICastorBoardService>().AddAsync("CB-1", "B1", new Point2D(0, 0));
        var board = Single("CB-1");
        var placeholder = _modeler.ModelEntities.First(x => x.ParentReference() == board.Id());

        var castor = await Interactable<ICastorService>().AddAsync("CST-1", placeholder.Id(), new Point2D(0, 0));

        Assert.Equal((board.Id(), placeholder.InsertionPoint()), (castor!.ParentReference(), castor.InsertionPoint()));
        // With no other bottom panel beside B1, the full board spans all panels as the bottom view sees them: X across,
        // Z up (from the back panel's outer face at -153 to the front panel's at 153).
        var size = board.CaseComponent().Size;
        Assert.Equal((400, 306), (Math.Round(size.X), Math.Round(size.Y)));
    }

    // Names the design surface's code reads stand for the values set elsewhere: a palette pick (PickAndPlace) is the click to
    // place, the panels' scale (Scale_XY) sizes them in Y too, a board click is taken by the board service alone, a pad by the
    // padding service, the placeholders and padding are found under their names, and the snapshots' Plan (Top) and Trimetric
    // views turn the camera.
    [Fact]
    public async Task AddedNamesAreReadAsTheValuesTheyStandFor()
    {
        var pickState = _app.Resolve<IPickStateService>();
        pickState.EnterPickState("CB-1");
        Assert.Equal(PickStateAction.InsertComponent, pickState.CurrentState.Action);
        // Left before the clicks: the services' pick handlers ask the renderer control, which is not here.
        pickState.ExitPickState();

        var board = await AddAsync("CB-1", "B1", 0, 0);
        var pad = await AddAsync("PAD-1", "P1", 0, 0);

        Assert.Same(board, Single("CB-1"));
        // The bottom panel's board lies in X and Z, the front panel and its padding in X and Y.
        Assert.Equal((400, 306), (Math.Round(board!.BoxSize.X), Math.Round(board.BoxSize.Z)));
        Assert.Equal((400, 300, 400, 300), (Math.Round(Entity("P1").BoxSize.X), Math.Round(Entity("P1").BoxSize.Y), Math.Round(pad!.BoxSize.X), Math.Round(pad.BoxSize.Y)));
        Assert.Equal(_modeler.ModelEntities.Where(x => x.ParentReference() == board.Id()).Ids(), _modeler.ModelEntities.BySubCategory(ComponentSubCategory.CasterPlaceholder).Ids());
        Assert.Equal(1, _app.Resolve<IEyeShotModelerService>().RemoveAllEntities(ComponentCategory.Padding));
        foreach (var (view, cameraView) in new[] { (CaseView.Plan, viewType.Top), (CaseView.Trimetric, viewType.Trimetric) })
        {
            var camera = new Viewport();
            camera.SetView(cameraView);
            Assert.Equal(camera.Camera.ViewNormal, new SnapshotDesign().SetViewOrientation(view).ActiveViewport.Camera.ViewNormal);
        }
    }

    private sealed class SnapshotDesign : IDesign { public Viewport ActiveViewport { get; } = new(); }

    [Fact]
    public async Task MirroredViewAndEntityLandOnTheOppositePanel()
    {
        var latch = (await AddAsync("LAT-1", "P1", 100, 20))!;
        var mirror = _app.Resolve<IMirrorService>();

        Assert.True(await _app.Resolve<IHardwareService>().MirrorViewAsync(CaseView.Front));
        // Mirroring again first removes the copies on the opposite (back) face, so there is still one.
        Assert.True(await _app.Resolve<IHardwareService>().MirrorViewAsync(CaseView.Front));
        Assert.Single(_modeler.ModelEntities, x => x.ComponentId() == "LAT-1" && x.ParentReference() == "P2");

        var option = mirror.GetEntityMirrorOptions(latch.Id()).First(x => x.ParentId == "P1");
        Assert.NotEqual("", await Interactable<IHardwareService>().MirrorAsync(latch.Id(), option));
        Assert.Equal(3, _modeler.ModelEntities.Count(x => x.ComponentId() == "LAT-1" && x.ParentReference() == "P1"));
    }

    [Fact]
    public void EditedDistanceLabelMovesTheEntityByTheDifference()
    {
        // What the design surface does with a distance label whose value went from 50 to 80 along the panel's X.
        var label = new ValueLabel { EntityName = "L1", OldValue = 50, NewValue = 80, Vector = Vector3D.AxisMinusX, Type = ValueLabelType.Distance };
        var modeling = _app.Resolve<IEyeShotModelerService>();
        var before = Entity("L1").InsertionPoint;

        modeling.MoveEntity(label.EntityName, label.TranslationVector());
        modeling.TrySetEntityParent(label.EntityName);

        Assert.Equal(before + new Vector3D(30, 0, 0), Entity("L1").InsertionPoint);
        Assert.Equal("P1", Entity("L1").ParentReference());
    }

    [Fact]
    public void EntityWhoseParentIsGoneIsAnchoredOnTheClosestParent()
    {
        Entity("L1").CaseComponent()!.ParentReference = "removed panel";

        // As the castor board service anchors its plates on panels.
        Assert.True(_app.Resolve<IEyeShotModelerService>().SetAnchors("L1", ComponentCategory.Panel));
        Assert.Equal("P1", Entity("L1").ParentReference());
    }

    [Fact]
    public void StepExportWritesTheDocumentsComponents()
    {
        // The renderer's document as the design surface fills it from the modeler.
        var document = new DesignDocument();
        document.Blocks.AddRange(_modeler.ModelBlocks.Select(b => (Block)b.Clone()));
        document.Entities.AddRange(_modeler.ModelEntities.Select(e => e.Clone()));
        var file = Path.Combine(_app.Folder, "case.stp");

        Assert.True(document.ExportToStepFile(file));

        var read = new ReadSTEP(file);
        read.DoWork();
        Assert.Equal(4, read.Entities.Length);
    }

    [Fact]
    public void EveryEntityIsRemovedByTheIdsThePredicateFinds()
    {
        // An entity without component data (Id "", Name null), as the design surface clears the modeler.
        _modeler.AddOrUpdateEntity(new Line(Point3D.Origin, new Point3D(10, 0, 0)));

        Assert.Equal(5, _app.Resolve<IEyeShotModelerService>().RemoveEntities(_ => true));
        Assert.Empty(_modeler.ModelEntities);
    }

    [Fact]
    public void EntityTurnedAboutItsOwnYAxisKeepsThatTurnAgainstItsParent()
    {
        var modeling = _app.Resolve<IEyeShotModelerService>();
        var axis = Entity("L1").Direction(Vector3D.AxisY)!;

        modeling.TransformEntity("L1", Transformation.CreateRotation(Utility.DegToRad(90), axis, Entity("L1").InsertionPoint));
        Assert.Equal(90, Entity("L1").CaseComponent()!.VectorRotation!.Value.Angle, 3);

        // Turned back, it is aligned with its parent again.
        modeling.TransformEntity("L1", Transformation.CreateRotation(Utility.DegToRad(-90), axis, Entity("L1").InsertionPoint));
        Assert.Null(Entity("L1").CaseComponent()!.VectorRotation);
    }

    [Fact]
    public void EntityHalfTurnedAboutItsOwnYAxisTurnsAboutThatAxis()
    {
        var modeling = _app.Resolve<IEyeShotModelerService>();
        var axis = Entity("L1").Direction(Vector3D.AxisY)!;

        modeling.TransformEntity("L1", Transformation.CreateRotation(Utility.DegToRad(180), axis, Entity("L1").InsertionPoint));

        var rotation = Entity("L1").CaseComponent()!.VectorRotation!.Value;
        Assert.Equal(180, rotation.Angle, 3);
        Assert.Equal(1, Math.Abs(rotation.Vector3D * axis), 3);
    }

    [Fact]
    public async Task TrimmedComponentKeepsASolidShorterThanItsLength()
    {
        using (var db = _app.Resolve<Func<CaseDesignerModel>>()())
        {
            // A 20 wide solid on a component 100 long (trimmed along X): nothing to cut, kept as it is.
            db.Binaries.Add(Asset(7, 20, 10, 5, true));
            db.Components.Add(Component(12, "RCK-1", 2, 7, Operation3D.Trim_X));
            db.SaveChanges();
        }

        var rack = (BlockReference)(await AddAsync("RCK-1", "P1", 100, 20))!;

        var solid = Assert.Single(_modeler.ModelBlocks[rack.BlockName].Entities.OfType<Solid>());
        Assert.Equal(20, solid.BoxSize.X, 3);
    }

    [Fact]
    public async Task HardwareIsAddedWhenTheDefaultRivetCodeMatchesNoComponent()
    {
        // The settings name a default rivet that is not in the database: the default fastener is then null.
        _app.Resolve<IEnumerable<ISettings>>().GetByTypeOrDefault<ConstructionSettings>().DefaultRivetCode = "NO-RIVET";
        await _app.Resolve<IEyeShotModelerService>().UpdateDefaultFastener();

        var latch = await AddAsync("LAT-1", "P1", 100, 20);

        Assert.NotNull(latch);
        Assert.Equal("P1", latch.ParentReference());
    }

    [Fact]
    public async Task RotatedMountingPlatesAreRebuiltOnTheirPanel()
    {
        var boards = Interactable<ICastorBoardService>();
        await boards.AddAsync("MP-1", "B1", new Point2D(0, 0));
        var plate = _modeler.ModelEntities.First(x => x.ComponentId() == "MP-1");

        Assert.True(await boards.RotateAsync(plate.Id(), 90));

        // Without the mend all four plates are removed and none is re-added.
        Assert.Equal(4, _modeler.ModelEntities.Count(x => x.ComponentId() == "MP-1" && x.ParentReference() == "B1"));
    }

    [Fact]
    public void SideViewHidesNoPanelsForPadding()
    {
        var visible = _modeler.ModelEntities.Where(x => x.Visible).Ids();

        _app.Resolve<IPaddingService>().HidePanelsForView(CaseView.Left, 1);

        // Without the mend the empty filter matches the first entity, and it and its children are hidden.
        Assert.Equal(visible, _modeler.ModelEntities.Where(x => x.Visible).Ids());
    }
}
