/*
 * Imports a STEP file into a DesignDocument and exports a document to STEP. Export runs on a
 * document built by GetClonedDocument, not on the one passed in, except that the writer takes its
 * layers from the original. The clone goes through a fixed chain: drop source blocks of boolean
 * results, drop excluded entities and linear dimensions, cut drillings out of overlapping panels,
 * drop tool-shape blocks, and rotate to Y-up. It is then purged and written. Each step returns the
 * same document. Failures are logged and reported as false.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using Prism.Ioc;
using Prism.Logging;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.EyeShot;

public static class EyeShotImportExportHelper
{
    /// <summary>
    /// Tolerance for treating two bounding-box sizes as equal, which decides the axis a drilling
    /// cylinder runs along.
    /// </summary>
    private const double MaxFloatDifferenceValue = 0.00001;
    /// <summary>
    /// Resolved from the Prism container on each access, so the container must be set up before any
    /// error is logged.
    /// </summary>
    private static ILogger Logger => ContainerLocator.Container.Resolve<ILogger>();

    /// <summary>
    /// Clears the document before reading, so a failed import can leave it empty or partly filled.
    /// A file "my part.step" names the root block "my_part".
    /// </summary>
    public static bool ImportFromStepFile(this DesignDocument document, string filePath)
    {
        try
        {
            document.Clear();
            var reader = new ReadSTEP(filePath);
            reader.DoWork();
            reader.AddTo(document);
            document.RootBlock.Name = Path.GetFileNameWithoutExtension(filePath).Trim().Replace(' ', '_');
        }
        catch (Exception ex)
        {
            Logger.Log(ex);
            return false;
        }

        return true;
    }

    private static (BlockKeyedCollection, EntityList) GetClonedCollections(DesignDocument document)
    {
        BlockKeyedCollection localBlocks =
            [..document.Blocks.Select(b => b.CloneWithEntityData())];
        // Sets the root block by name on the copied collection, so it matches the source
        // document's root.
        localBlocks.SetRootBlock(document.RootBlock.Name);

        EntityList localEntities =
            [..document.Entities.Select(b => b.CloneWithEntityData())];
        return (localBlocks, localEntities);
    }

    private static DesignDocument GetClonedDocument(this DesignDocument document)
    {
        var (blocks, entities) = GetClonedCollections(document);
        var result = new DesignDocument { Units = linearUnitsType.Millimeters };


        // The source root block is removed from the copied blocks, so only the other blocks are
        // added to the result.
        blocks.Remove(document.RootBlock.Name);

        result.Layers.CreateDefaultLayers();
        result.LineTypes.CreateDefaultLineTypes();
        result.Blocks.AddRange(blocks);
        result.Entities.AddRange(entities);
        return result;
    }
    
    public static bool ExportToStepFile(this DesignDocument document, string filePath)
    {
        try
        {
            // Order matters: ExecuteBooleanOperations explodes drilling references through their
            // blocks, so RemoveBooleanToolShapes, which deletes those blocks, must run after it.
            var clonedDocument = document
                .GetClonedDocument()
                .RemoveBooleanSourcePanels()
                .RemoveBooleanSourceExtrusions()
                .RemoveEntitiesToExclude()
                .ExecuteBooleanOperations()
                .RemoveBooleanToolShapes()
                .RotateYUp();

            clonedDocument.Purge();
            
            var writeParams = new WriteParamsWithUnits(null, null, null, linearUnitsType.Meters, false)
            {
                Author = "Case Designer",
                Organization = "Example Enclosures",
                Units = linearUnitsType.Millimeters,
                Blocks = clonedDocument.Blocks,
                Entities = clonedDocument.Entities,
                Layers = document.Layers,
                SelectedOnly = false,
                OriginatingSystem = "Case Designer"
            };
            
            var writer = new WriteSTEP(writeParams, filePath);
            writer.DoWork();
        }
        catch (Exception ex)
        {
            Logger.Log(ex);
            return false;
        }

        return true;
    }

    private static DesignDocument RotateYUp(this DesignDocument document)
    {
        // A 90° turn about -X maps a Z-up point (0,0,1) to (0,1,0), making Y the up axis.
        document.Entities.Rotate(Utility.DegToRad(90d), Vector3D.AxisMinusX);
        return document;
    }

    /// <summary>
    /// For a block named "Panel1|BOOLEAN_RESULT", this removes block "Panel1" and keeps the result
    /// block.
    /// </summary>
    private static DesignDocument RemoveBooleanSourcePanels(this DesignDocument document)
    {
        foreach (var key in document.Blocks
                     .Where(b => b.Name.Contains("BOOLEAN_RESULT"))
                     .Select(b => b.Name.Replace("|BOOLEAN_RESULT", ""))
                     .ToList())
        {
            document.Blocks.Remove(key);
        }

        return document;
    }

    private static DesignDocument RemoveBooleanSourceExtrusions(this DesignDocument document)
    {
        // "Ext|CUTTED_RESULT|2" yields key "Ext". Distinct keeps a source shared by several
        // results from being removed twice.
        foreach (var key in document.Blocks
                     .Where(b => b.Name.Contains("CUTTED_RESULT"))
                     .Select(b => b.Name.Split("|")[0])
                     .Distinct()
                     .ToList())
        {
            document.Blocks.Remove(key);
        }

        return document;
    }

    private static DesignDocument RemoveBooleanToolShapes(this DesignDocument document)
    {
        // Matches any block whose name contains DRILLING or TOOLSHAPE.
        var toRemove = document.Blocks.Where(b => b.Name.Contains("DRILLING") || b.Name.Contains("TOOLSHAPE"));
        document.Blocks.Remove(toRemove);

        return document;
    }

    private static DesignDocument RemoveEntitiesToExclude(this DesignDocument document)
    {
        document.Entities.RemoveAll(x => x.Category() == ComponentCategory.EntitiesToExcludeForExport);
        document.Entities.RemoveAll(x => x is LinearDim);

        return document;
    }

    /// <summary>
    /// Builds a cylinder that fills the drilling's bounding box. By default the axis is Z, the
    /// radius is X/2, and the depth is Z. If X≈Z, the circle lies in XZ and the depth is Y. If Y≈Z,
    /// it lies in YZ with radius Y/2 and depth X. Example: box 6×20×6 matches X≈Z, giving radius 3
    /// extruded 20 along Y.
    /// </summary>
    private static Brep GetDrillingAsBrep(Entity drillingEntity)
    {
        var pl = Plane.XY;
        var radius = drillingEntity.BoxSize.X / 2;
        var distance = -drillingEntity.BoxSize.Z;

        if (Math.Abs(drillingEntity.BoxSize.X - drillingEntity.BoxSize.Z) < MaxFloatDifferenceValue)
        {
            pl = Plane.XZ;
            distance = -drillingEntity.BoxSize.Y;
        }
        else if (Math.Abs(drillingEntity.BoxSize.Y - drillingEntity.BoxSize.Z) < MaxFloatDifferenceValue)
        {
            pl = Plane.YZ;
            radius = drillingEntity.BoxSize.Y / 2;
            distance = -drillingEntity.BoxSize.X;
        }

        var circleRegion = Region.CreateCircle(pl, radius);

        var result = circleRegion.ExtrudeAsBrep(distance, 0, 0);
        result.Regen();

        // Regen runs first so BoxMin is current. The cylinder is then moved so its box minimum
        // lands on the drilling's.
        var translationVector = new Vector3D(result.BoxMin, drillingEntity.BoxMin);
        result.Translate(translationVector);

        return result;
    }

    /// <summary>
    /// Any exception is logged and the document is returned as it stands, possibly with some panels
    /// already cut.
    /// </summary>
    private static DesignDocument ExecuteBooleanOperations(this DesignDocument document)
    {
        try
        {
            var documentDrillings = new List<Entity>();
            document.Entities.WithDrillings().Cast<BlockReference>().ToList().ForEach(x =>
                documentDrillings.AddRange(x.ExplodeDeep(document.Blocks))
            );

            documentDrillings.Reduce(x => x.LayerName != "DRILLING");
            // Regen gives each drilling valid BoxMin/BoxMax for the overlap test below.
            documentDrillings.ForEach(x => x.Regen());

            // With no drillings, panels are left untouched.
            if (documentDrillings.Count == 0)
            {
                return document;
            }

            var panels = document.Entities.ByCategory(ComponentCategory.Panel, true).Cast<BlockReference>().ToList();
            foreach (var panel in panels)
            {
                // Only bounding boxes are compared, so a selected drilling may still not cut the
                // panel body.
                var operationsToExecute = documentDrillings
                    .Where(x => Utility.DoOverlap(panel.BoxMin, panel.BoxMax, x.BoxMin, x.BoxMax)).ToList();
                if (!operationsToExecute.Any())
                {
                    continue;
                }

                // The first exploded entity is taken as the panel body. The cast yields null if it
                // is not a Brep.
                var block = panel.ExplodeDeep(document.Blocks).First()?.CloneWithEntityData() as Brep;
                foreach (var drilling in operationsToExecute)
                {
                    var negativeBrep = GetDrillingAsBrep(drilling);
                    var diffResult = Brep.Difference(block!, negativeBrep);

                    // A null or empty difference leaves the body as it was.
                    if (diffResult is not { Length: > 0 })
                    {
                        continue;
                    }

                    // A result with fewer faces than the current body is treated as a broken cut
                    // and skipped, keeping the previous body.
                    if (diffResult[0].Faces.Length < block!.Faces.Length)
                    {
                        Logger.Log("Invalid drilling operation was skipped to prevent missing parts in export.");
                    }
                    else
                    {
                        block = diffResult[0];
                    }
                }

                // Exploded geometry carries the reference's placement, so the inverse moves the
                // cut body back into block space. This keeps the placement from being applied
                // twice.
                var transformation = (Transformation)panel.Transformation.Clone();
                transformation.Invert();
                block!.TransformBy(transformation);

                // Replaces the first entity of the block keyed by panel.Id() with the cut body.
                document.Blocks[panel.Id()].Entities.RemoveAt(0);
                document.Blocks[panel.Id()].Entities.Add(block);
            }
            
            
            return document;
        }
        catch (Exception ex)
        {
            Logger.Log(ex);
            return document;
        }
    }
}
