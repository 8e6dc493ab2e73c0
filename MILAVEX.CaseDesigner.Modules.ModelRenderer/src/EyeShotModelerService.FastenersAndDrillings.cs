/*
 * Builds the Eyeshot geometry for a case component's tool shapes, drillings and fasteners, and
 * adds it to a block collection or to the modeler's blocks. Drilling lists come from custom
 * drillings when usable, otherwise from the standard ones. Fastener placement first calls
 * EnsureFastenerBlocksExists, which loads a fastener's 3D asset into a named block once and reuses
 * it on later calls. Drilling cylinders and fastener references share one axis convention:
 * geometry starts pointing along -Z and is rotated to the drilling's directional axis. Tool shape,
 * drilling and region geometry is hidden when created or by HideDrillingToolshapeSnapLineEntities.
 */
#region using Directives

using AsyncAwaitBestPractices;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;

using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;

using Prism.Plugin.Logging;

using System.IO;

using Component = MILAVEX.CaseDesigner.Models.Component;
using Entity = devDept.Eyeshot.Entities.Entity;
using Point3D = devDept.Geometry.Point3D;

#endregion using Directives

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public partial class EyeShotModelerService : IEyeShotModelerService
{
    #region Methods

    private static List<Entity> GenerateToolShapeEntities(ToolShape toolShape)
    {
        // Each side must be longer than the two radii at its ends. For example, SizeX 100 with tl
        // 60 and tr 40 gives 100 <= 100, so nothing is drawn.
        var (tl, tr, br, bl) = toolShape.CornerRadii.ToCornerRadiusTuple();
        var tooLargeToShow = toolShape.SizeX <= tl + tr || toolShape.SizeX <= bl + br || toolShape.SizeY <= tl + bl || toolShape.SizeY <= tr + br;
        if (tooLargeToShow) return new List<Entity>();

        var region = Region.CreateRectangle(Plane.XY, toolShape.SizeX, toolShape.SizeY);
        if (region.ContourList.FirstOrDefault() is not CompositeCurve contour) return new List<Entity>();
        // The radii are applied after this regen by changing the contour object that the region
        // itself holds.
        region.Regen(1.0);

        ApplyCornerRadiiOnCompositeCurve(ref contour, toolShape.CornerRadii);

        var entitiesList = new List<Entity>();

        var solid = region.ExtrudeAsSolid(toolShape.SizeZ, 10);
        solid.Visible = false;
        solid.LayerName = "TOOLSHAPE";
        entitiesList.Add(solid);

        region.LayerName = "TOOLSHAPE_REGION";
        region.Visible = false;
        entitiesList.Add(region);

        var insertion = new Point3D(toolShape.InsertionX, toolShape.InsertionY, toolShape.InsertionZ);
        // The vector runs from the solid's center to the insertion point. Moving the solid and the
        // region by the same vector centers the solid on the insertion point and keeps the region
        // aligned with it.
        var vec = new Vector3D(entitiesList.First().Center(true), insertion);
        foreach (var entity in entitiesList) entity.Translate(vec);
        return entitiesList;
    }

    /// <summary>
    /// Rebuilds the first four curves of the contour, putting a fillet arc after each curve whose
    /// corner radius is non-zero. The arc is tagged with that corner's key. The change is made on
    /// the passed object, so any region that holds this contour sees the rounded corners.
    /// </summary>
    private static void ApplyCornerRadiiOnCompositeCurve(ref CompositeCurve cc, string cornerRadii)
    {
        var (tl, tr, br, bl) = cornerRadii.ToCornerRadiusTuple();
        if ((tl + tr + bl + br) == 0) return;

        // The entry at index i gives the radius for the corner between curve i and curve i+1. The
        // order br, tr, tl, bl therefore has to match the order of the rectangle's edges.
        var curvesTagRadius = new Dictionary<string, int>
        {
            {"br",br},
            {"tr",tr},
            {"tl",tl},
            {"bl",bl},
        };

        var curveList = new List<ICurve>();
        for (var i = 0; i < curvesTagRadius.Count; i++)
        {
            curveList.Add(cc.CurveList[i]);

            var curveTagRadius = curvesTagRadius.ElementAt(i);
            if (curveTagRadius.Value == 0) continue;

            // The last corner wraps around to curve 0 to close the loop. For example, with only br
            // = 5 the result is curve0, arc "br", curve1, curve2, curve3.
            var j = i == curvesTagRadius.Count - 1 ? 0 : i + 1;
            if (Curve.Fillet(cc.CurveList[i], cc.CurveList[j], curveTagRadius.Value, false, false, true, true, out Arc f))
            {
                f.EntityData = curveTagRadius.Key;
                curveList.Add(f);
            }
        }
        cc.CurveList = curveList;
    }

    /// <summary>
    /// Fasteners are added one component at a time, and each waits for its fastener block to load.
    /// The Cast requires every matching modeler entity to be a BlockReference.
    /// </summary>
    public async Task UpdateModelFasteners()
    {
        var modelerEntitiesMatchingFasteningComponentWithDrillingsOnSubAssembly = ModelerEntities
            .Where(x => x.CaseComponent().HasDrillings)
            .Where(x => x.CaseComponent().Operation3D == Operation3D.Default)
            .Cast<BlockReference>();
        foreach (var blockReferenceComponent in modelerEntitiesMatchingFasteningComponentWithDrillingsOnSubAssembly)
            await AddFastener_new(blockReferenceComponent.CaseComponent());
    }

    private async Task AddFastener_new(CaseComponent caseComponent)
    {
        // Custom drillings take priority. Without usable drillings or a loadable fastener block,
        // nothing is placed.
        var drillings = caseComponent.CustomDrillings.IsUsable() ? caseComponent.CustomDrillings : caseComponent.Drillings;
        if (drillings.IsNotUsable()) return;

        var fastenerBlockName = await EnsureFastenerBlocksExists(caseComponent.FastenerComponent?.Code);
        if (fastenerBlockName is null) return;

        foreach (var dr in drillings)
        {
            var brComponent = new BlockReference(new Point3D(dr.X, dr.Y, dr.Z), fastenerBlockName)
            {
                Selectable = false,
                LayerName = "FASTENER",
                EntityData = caseComponent.ComponentId
            };

            // The fastener block points along -Z, so Z- needs no rotation. The other axes turn -Z
            // onto the named axis: X+ is 90° about -Y (-Z becomes +X), Y+ is 90° about +X (-Z
            // becomes +Y), and Z+ is 180° about X.
            if (dr.DirectionalAxis.ToString() != "Z-")
            {
                Vector3D vec = new();
                var ang = 90;
                switch (dr.DirectionalAxis.ToString())
                {
                    case "X+": vec = Vector3D.AxisMinusY; break;
                    case "X-": vec = Vector3D.AxisY; break;
                    case "Y+": vec = Vector3D.AxisX; break;
                    case "Y-": vec = Vector3D.AxisMinusX; break;
                    case "Z+": vec = Vector3D.AxisX; ang = 180; break;
                }

                // The rotation is about the insertion point, so the reference stays on the
                // drilling position.
                brComponent.Rotate(devDept.Geometry.Utility.DegToRad(ang), vec, brComponent.InsertionPoint);
            }
        }
    }

    /// <summary>
    /// Fills a piano hinge with fasteners, using its first two distinct drilling X values as the
    /// pitch. The pattern is mirrored about X = 0 across half the component width, and every
    /// position uses two Y rows.
    /// </summary>
    private async Task AddPianoHingeFastener(CaseComponent caseComponent, BlockKeyedCollection blocks)
    {
        if (caseComponent.SubCategoryType != ComponentSubCategory.PianoHinge) return;

        var drillings = caseComponent.CustomDrillings.IsUsable() ? caseComponent.CustomDrillings : caseComponent.Drillings;
        if (drillings.IsNotUsable()) return;

        var fastenerBlockName = await EnsureFastenerBlocksExists(caseComponent.FastenerComponent?.Code);
        if (fastenerBlockName is null) return;

        List<BlockReference> fastenerBlocks = [];

        // Take(2) keeps only the first two distinct values in drilling order. Fewer than two
        // distinct X or Y values means the hinge cannot be patterned.
        var xs = drillings.Select(x => x.X).Distinct().Take(2);
        var ys = drillings.Select(x => x.Y).Distinct().Take(2);

        var isValidPeaceOfHinge = xs.Count() == 2 && ys.Count() == 2;
        if (isValidPeaceOfHinge == false) return;

        var deltaX = Math.Abs(xs.First() - xs.Last());
        var maxAbsX = caseComponent.Size.X * 0.5;
        List<Point3D> positions = [];
        var drillingZ = drillings!.First().Z;
        // For example, X values 10 and 30 on a component 100 wide give deltaX 20 and maxAbsX 50.
        // The loop runs only for p = 30, because 50 is not less than 50, which gives four
        // positions at ±30. If the larger X is already at or past half the width, no positions are
        // made.
        for (double p = xs.Max(); p < maxAbsX; p += deltaX)
        {
            positions.Add(new Point3D(p, ys.First(), drillingZ));
            positions.Add(new Point3D(p, ys.Last(), drillingZ));
            positions.Add(new Point3D(-p, ys.First(), drillingZ));
            positions.Add(new Point3D(-p, ys.Last(), drillingZ));
        }

        foreach (var position in positions)
        {
            var refe = new BlockReference(position, fastenerBlockName)
            {
                Selectable = false,
                LayerName = "FASTENER"
            };

            fastenerBlocks.Add(refe);
        }

        // Fasteners go into the root block so they render with the component.
        if (fastenerBlocks.Count == 0) return;

        blocks[blocks.RootBlockName].Entities.AddRange(fastenerBlocks);
    }

    /// <summary>
    /// Returns the fastener block name, or null when no 3D asset is found. The name depends only on
    /// the code, so a block that already exists is reused without loading it again.
    /// </summary>
    private async Task<string?> EnsureFastenerBlocksExists(string? fastenerCode = null)
    {
        var code = fastenerCode ?? _constructionSettings.DefaultRivetCode;

        var fastenerBlockName = $"{code}_ROOTBLOCK";
        var alreadyExists = _eyeShotModeler.ModelBlocks.Contains(fastenerBlockName);
        if (alreadyExists) return fastenerBlockName;

        // The component lookup uses the code as it was passed. The asset lookup falls back to the
        // default rivet code when no component id was found.
        var component = await _componentDataService.GetAsync(fastenerCode);
        var componentId = component?.ComponentId;

        var asset3D = await _componentDataService.GetAsset3DAsync(componentId ?? _constructionSettings.DefaultRivetCode);

        if (asset3D is null) return null;

        await Task.Run(() =>
        {
            // The PW3D stream is parsed on a worker thread. Only the entities of the last block in
            // the file become the fastener block.
            var readFileWithBlocks = new ReadFile(new MemoryStream(asset3D.Content), false, devDept.Serialization.contentType.PW3D);
            readFileWithBlocks.DoWork();

            var fastenerBlock = new Block(fastenerBlockName)
            {
                Description = "FASTENER"
            };
            fastenerBlock.Entities.AddRange(readFileWithBlocks.Blocks.LastOrDefault()?.Entities);
            _eyeShotModeler.AddOrUpdateBlock(fastenerBlock);
        });

        return fastenerBlockName;
    }

    /// <summary>
    /// For each drilling, adds a named block holding its cylinder and a hidden reference to it in
    /// the root block. Components with a non-default 3D operation get no drillings.
    /// </summary>
    private static void AddDrillingEntities(CaseComponent caseComponent, BlockKeyedCollection blocks)
    {
        if (caseComponent.Operation3D != Operation3D.Default)
            return;

        var drillings = caseComponent.CustomDrillings.IsUsable() ? caseComponent.CustomDrillings : caseComponent.Drillings;
        if (drillings.IsNotUsable()) return;

        List<BlockReference> brDrillings = [];

        foreach (var dr in drillings)
        {
            // A non-positive diameter ends the whole method, not just this drilling.
            if (dr.Diameter <= 0.0) return;

            // The component id and the drilling tag together make the block name, so each drilling
            // of a component needs its own tag.
            var name = $"{caseComponent.ComponentId}|#|{LayerNames.Drilling}_{dr.Tag}";
            var brep = GetDrillingAsBrep(dr);
            var block = new Block(name);
            block.Entities.Add(brep, LayerNames.Drilling);
            blocks.Add(block);

            brDrillings.Add(new BlockReference(name)
            {
                Visible = false,
                LayerName = LayerNames.Drilling,
            });
        }

        blocks[blocks.RootBlockName].Entities.AddRange(brDrillings);
    }

    /// <summary>
    /// The cylinder is built along Z with height -20. It uses the same axis rotations as the
    /// fasteners and is rotated about the origin before it is moved to the drilling point. Z- and
    /// any unrecognized axis leave it unrotated.
    /// </summary>
    private static Brep GetDrillingAsBrep(Drilling drilling)
    {
        Vector3D? vec = null;
        var ang = 90;
        switch (drilling.DirectionalAxis.ToString())
        {
            case "X+": vec = Vector3D.AxisMinusY; break;
            case "X-": vec = Vector3D.AxisY; break;
            case "Y+": vec = Vector3D.AxisX; break;
            case "Y-": vec = Vector3D.AxisMinusX; break;
            case "Z+": vec = Vector3D.AxisX; ang = 180; break;
        }

        var brDrilling = Brep.CreateCylinder(drilling.Diameter * 0.5, -20.0);
        brDrilling.EntityData = drilling;
        brDrilling.LayerName = LayerNames.Drilling;
        if (vec is not null)
            brDrilling.Rotate(devDept.Geometry.Utility.DegToRad(ang), vec);
        brDrilling.Translate(drilling.X, drilling.Y, drilling.Z);
        return brDrilling;
    }

    /// <summary>
    /// For each block referenced from the first block, replaces earlier region or solid geometry
    /// with new geometry derived from cloned Breps. Repeated calls therefore replace the geometry
    /// instead of stacking it.
    /// </summary>
    private static void AddRegionOrSolidGeometry(BlockKeyedCollection blocks, Operation3D operation3D)
    {
        switch (operation3D)
        {
            case Operation3D.Region:
            case Operation3D.Solid:
                {
                    var brefs = blocks[0].Entities.OfType<BlockReference>();
                    foreach (var bref in brefs)
                    {
                        // The old layers are removed first, so only the freshly derived entities
                        // remain.
                        blocks[bref.BlockName].Entities.RemoveAll(x => x.LayerName is LayerNames.GeometryRegion or LayerNames.GeometrySolid);

                        var entities = new List<Brep>();
                        // Clones are used so that regen, sectioning and conversion do not change
                        // the block's own Breps.
                        entities.AddRange(bref.GetEntities(blocks).OfType<Brep>().Select(x => x.Clone() as Brep));

                        foreach (var entity in entities)
                        {
                            entity.Regen(1.0);

                            if (operation3D == Operation3D.Region)
                            {
                                // The region is the Brep's section with the YZ plane and is
                                // created hidden. Solids keep default visibility.
                                var region = new Region(entity.Section(Plane.YZ, 1.0));
                                region.Visible = false;
                                region.LayerName = LayerNames.GeometryRegion;
                                region.Color = entity.Color;
                                region.ColorMethod = entity.ColorMethod;

                                blocks[bref.BlockName].Entities.Add(region);
                            }

                            if (operation3D == Operation3D.Solid)
                            {
                                entity.Regen(1.0);
                                var solid = entity.ConvertToSolid();
                                solid.LayerName = LayerNames.GeometrySolid;
                                solid.Color = entity.Color;
                                solid.ColorMethod = entity.ColorMethod;
                                blocks[bref.BlockName].Entities.Add(solid);
                            }
                        }
                    }
                    break;
                }
            default: break;
        }
    }

    /// <summary>
    /// Hides every entity on the tool shape, drilling and parent snapping layers, then returns a
    /// completed task with the value true.
    /// </summary>
    private static Task<bool> HideDrillingToolshapeSnapLineEntities(Block block)
    {
        var eList = block.Entities.Where(x => x.LayerName is LayerNames.ToolShape or LayerNames.Drilling or LayerNames.ParentSnapping).ToList();
        eList.ForEach(x => x.Visible = false);
        return Task.FromResult(true);
    }

    #endregion Methods
}
