/*
 * Moves, transforms and removes entities in the Eyeshot-backed modeler, and builds the blocks that
 * give case components their geometry. Each move, transform or layer change alters entities found
 * through ModelerEntities and then pushes them to _eyeShotModeler with AddOrUpdateEntities.
 * Removal by name clears child entities before the named ones. Block building goes through
 * GetBlocksCollectionFormCache, which uses _mySemaphoreSlim to serialise loading and filling
 * _blockCache. GetBlockForCaseComponent then shapes the loaded geometry according to the
 * component's Operation3D.
 */
using AsyncAwaitBestPractices;
using DevDeptGeometry = devDept.Geometry;
using DevDeptEyeshot = devDept.Eyeshot;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core;
using System.Collections.Concurrent;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using DevDeptEyeshotEntities = devDept.Eyeshot.Entities;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    public partial class EyeShotModelerService : IEyeShotModelerService
    {
        /// <summary>
        /// Translates the entity with the given id by delta and, if requested, every entity below
        /// it. It then sends the moved entities to the modeler.
        /// </summary>
        public void MoveEntity(string entityName, 
            DevDeptGeometry.Vector3D delta, 
            bool alsoChildEntities = false)
        {
            var entity = ModelerEntities.GetEntityById(entityName);
            // The zero test is exact, so a vector with all three components exactly 0 sends
            // nothing to the modeler.
            if (entity is null || (delta.X == 0 && delta.Y == 0 && delta.Z == 0))
            {
                return;
            }

            entity.Translate(delta);
            var entities = new DevDeptEyeshot.EntityList { entity };

            if (alsoChildEntities)
            {
                // Children are matched by ParentReference equal to entityName, so the name must be
                // an id. Passing true down moves the whole subtree. Each recursive call sends its
                // own list, and the child also goes into this list.
                foreach (var childEntity in ModelerEntities.Where(x => x.CaseComponent().ParentReference == entityName))
                {
                    MoveEntity(childEntity.Id(), delta, true);
                    entities.Add(childEntity);
                }
            }

            // One update call covers this entity and its direct children.
            _eyeShotModeler.AddOrUpdateEntities(entities.ToList());
        }

        /// <summary>
        /// Nudges an entity one unit in its 2D view, but only while at least 0.1 of room remains
        /// inside the combined outline of the carcass and case entities.
        /// </summary>
        public void MoveEntity(string entityName, Direction direction)
        {
            var entity = ModelerEntities.ByName(entityName);

            if (entity is null)
            {
                return;
            }

            // One bounding box spans all Carcass and Case entities, measured in the moving
            // entity's view orientation.
            var parentBoundingBox = ModelerEntities
                .ByCategories(ComponentCategory.Carcass, ComponentCategory.Case)
                .Bounding2D(entity.ViewOrientation());
            var childCurrentBoundingBox = entity.Bounding2D(entity.ViewOrientation());
            // For a direction no case handles, shouldMove stays true with both deltas 0, and the
            // delta overload then returns early without moving.
            double deltaX = 0, deltaY = 0;
            var shouldMove = true;

            switch (direction)
            { //Shift Top Or UP
                case Direction.Top:
                    // Example: the parent's top is at Y 500 and the child's top at 499.95. The gap
                    // of 0.05 is below 0.1, so the child stays put.
                    shouldMove = parentBoundingBox.UpperRight.Y - childCurrentBoundingBox.UpperRight.Y >= 0.1;
                    // Pre-incrementing from 0 yields 1, so each call moves exactly one unit; the
                    // decrements below yield -1.
                    deltaY = ++deltaY;
                    break;
                //Shift Bottom Or DOWN
                case Direction.Botton:
                    shouldMove = childCurrentBoundingBox.LowerRight.Y - parentBoundingBox.LowerRight.Y >= 0.1;
                    deltaY = --deltaY;
                    break;
                //Shift Left Or Back
                case Direction.Left:
                    shouldMove = childCurrentBoundingBox.LowerLeft.X - parentBoundingBox.LowerLeft.X >= 0.1;
                    deltaX = --deltaX;
                    break;
                //Shift RIGHT Or FRONT
                case Direction.Right:
                    // The right edge of the parent is read from LowerRight.X and the child's from
                    // UpperRight.X.
                    shouldMove = parentBoundingBox.LowerRight.X - childCurrentBoundingBox.UpperRight.X >= 0.1;
                    deltaX = ++deltaX;
                    break;
            }
            if (shouldMove)
            {
                // The 2D step is mapped into model space through the entity's view orientation, so
                // "right" follows the view the entity belongs to.
                var shiftDelta = new DevDeptGeometry.Vector2D(deltaX, deltaY)
                    .ToVector3D(entity.ViewOrientation());

                // This goes through the delta overload without children, which looks the name up
                // with GetEntityById, while this method found the entity with ByName.
                MoveEntity(entityName, shiftDelta);
            }
        }

        /// <summary>
        /// Applies a transformation to the entity, recomputes its rotation relative to its parent,
        /// and sends the entity to the modeler.
        /// </summary>
        public void TransformEntity(string entityId, DevDeptGeometry.Transformation transformation)
        {
            var entity = ModelerEntities.GetEntityById(entityId);
            if (entity is null)
            {
                return;
            }

            entity.TransformBy(transformation);

            // This must come after TransformBy, because the rotation is read from the entity's
            // already transformed axes.
            SetVectorRotation(entity);

            var entities = new DevDeptEyeshot.EntityList { entity };
            _eyeShotModeler.AddOrUpdateEntities(entities.ToList());
        }


        private void SetVectorRotation(DevDeptEyeshotEntities.Entity entity)
        {
            /**
             * In this method we need to find the transformation of entity with respect to the parent.
             * However, since Eyeshot does not directly provide a method to calculate the rotation 
             * between two transformations directly, we need to find the rotation between the y-axis of child and the parent,
             * or between their x-axes when the y-axes are aligned.
             * 
             * This is done using the method GetVectorRotationBetweenVectors, which calculates 
             * the rotation between two vectors using Cross and Dot product.
             * 
             * In the receiver the values are used to convert all the parent coordinates 
             * of the child into its coordinate system using the inverse transformation.
            */
            var parentEntity = ModelerEntities.GetEntityById(entity.ParentReference());
            // Without a parent, the stored VectorRotation is left as it was.
            if (parentEntity is null)
            {
                return;
            }
            // The Y axes are compared first; the X axes are consulted only when these agree.
            var parentDirection = parentEntity.Direction(DevDeptGeometry.Vector3D.AxisY);
            var currentEntityDirection = entity.Direction(DevDeptGeometry.Vector3D.AxisY);

            if (GetVectorRotationBetweenVectors(currentEntityDirection, parentDirection,
                    out DevDeptGeometry.Vector3D rotationVector, out double angle))
            {
                entity.CaseComponent().VectorRotation = new VectorRotation(rotationVector, angle);
            }
            else if (GetVectorRotationBetweenVectors(entity.Direction(DevDeptGeometry.Vector3D.AxisX),
                         parentEntity.Direction(DevDeptGeometry.Vector3D.AxisX), out rotationVector, out angle))
            {
                // The Y axes agree, so the turn is about that shared axis; for a half turn the
                // perpendicular picked from the X axes need not be it.
                if (angle == 180)
                {
                    // The parent's direction is cloned so that normalizing it here does not alter
                    // the vector obtained from the parent.
                    rotationVector = (DevDeptGeometry.Vector3D)parentDirection.Clone();
                    rotationVector.Normalize();
                    rotationVector = rotationVector.PositiveZero();
                }

                entity.CaseComponent().VectorRotation = new VectorRotation(rotationVector, angle);
            }
            else
            {
                // Aligned with the parent again: no rotation, as the rotate methods store it.
                entity.CaseComponent().VectorRotation = null;
            }
        }

        /// <summary>
        /// Returns false when the two directions point the same way. Otherwise it gives the angle
        /// in degrees and a unit axis. Example: A=(1,0,0) and B=(0,1,0) give a cross product of
        /// (0,0,1) and a dot of 0, so the angle is 90 and the returned axis is (0,0,-1).
        /// </summary>
        private static bool GetVectorRotationBetweenVectors(
            DevDeptGeometry.Vector3D vectorA,
            DevDeptGeometry.Vector3D vectorB,
            out DevDeptGeometry.Vector3D rotationVector,
            out double angle
        )
        {
            // Normalize the input vectors
            vectorA = (DevDeptGeometry.Vector3D)vectorA.Clone();
            // Normalizing clones leaves the caller's vectors untouched, and makes the dot product
            // the cosine and the cross length the sine.
            vectorA.Normalize();
            vectorB = (DevDeptGeometry.Vector3D)vectorB.Clone();
            vectorB.Normalize();
            
            // Compute the cross product
            rotationVector = DevDeptGeometry.Vector3D.Cross(vectorA, vectorB);

            // Compute the dot product and clamp it
            double dot = vectorA * vectorB;
            // Rounding can push the dot of two unit vectors slightly past ±1, where Acos returns
            // NaN; clamping keeps the angle defined.
            double dotClamped = Math.Acos(Math.Clamp(dot, -1.0, 1.0));
            angle = DevDeptGeometry.Utility.RadToDeg(dotClamped);


            // Check for colinearity
            if (rotationVector.Length < 1e-10)
            {
                // A sine below 1e-10 counts as parallel. For aligned vectors the out values hold
                // an unnormalized near-zero axis, which SetVectorRotation does not read.
                if (dot > 0)
                {
                    // Vectors are colinear and aligned, no rotation needed
                    return false;
                }

                // Vectors are colinear but opposite, perpendicular vector for rotation is needed
                angle = 180;
                // A=(0,1,0) has |X| of 0 below 0.9, so the axis is A×X=(0,0,-1), negated below to
                // (0,0,1). A vector close to the X axis is crossed with Y instead, avoiding a
                // near-zero result.
                rotationVector = Math.Abs(vectorA.X) < 0.9 ?
                    DevDeptGeometry.Vector3D.Cross(vectorA, DevDeptGeometry.Vector3D.AxisX)
                    : DevDeptGeometry.Vector3D.Cross(vectorA, DevDeptGeometry.Vector3D.AxisY);
            }

            rotationVector.Normalize();
            // A right-handed turn about A×B carries A onto B, so about the negated axis the same
            // angle carries vectorB, the parent's direction, onto vectorA.
            rotationVector.Negate();
            rotationVector = rotationVector.PositiveZero();

            return true;
        }

        /// <summary>
        /// An unusable name removes nothing and returns 0.
        /// </summary>
        public int RemoveEntity(string entityName)
        {
            if (entityName.IsNotUsable()) return 0;
            return RemoveEntities([entityName]);
        }

        public int RemoveEntities(IList<string> entityNames)
        {
            if (entityNames.IsNotUsable())
            {
                return 0;
            }

            // Children go first, and the count returned is what the modeler reports for the named
            // entities.
            RemoveChildEntities(entityNames);

            return _eyeShotModeler.RemoveEntities(entityNames);
        }

        /// <summary>
        /// Unlike the name-based overload, this removes only the matched entities and does not
        /// clear their children first.
        /// </summary>
        public int RemoveEntities(Func<DevDeptEyeshotEntities.Entity, bool> match)
        {
            return _eyeShotModeler.RemoveEntities(match);
        }

        public int RemoveAllEntities(ComponentCategory category, CaseView viewOrientation = CaseView.None)
        {
            // CaseView.None means every view orientation; any other value limits removal to that
            // view.
            var entitiesToRemove = viewOrientation == CaseView.None
                ? ModelerEntities.ByCategory(category).Ids()
                : ModelerEntities.ByCategory(category, viewOrientation).Ids();

            return RemoveEntities(entitiesToRemove);
        }

        public int RemoveAll(ComponentSubCategory subCategory, CaseView viewOrientation = CaseView.None)
        {
            var entitiesToRemove = viewOrientation == CaseView.None
                ? ModelerEntities.BySubCategory(subCategory).Ids()
                : ModelerEntities.BySubCategory(subCategory, viewOrientation).Ids();

            return RemoveEntities(entitiesToRemove);
        }

        /// <summary>
        /// The block removals pass straight to the modeler and return its result.
        /// </summary>
        public bool RemoveBlock(string name)
        {
            return _eyeShotModeler.RemoveBlock(name);
        }
        public int RemoveBlocks(List<string> names)
        {
            return _eyeShotModeler.RemoveBlocks(names);
        }
        public int RemoveBlocks(Func<DevDeptEyeshot.Block, bool> match)
        {
            return _eyeShotModeler.RemoveBlocks(match);
        }

        public void SetLayerName(string id, string layerName)
        {
            var entities = new DevDeptEyeshot.EntityList();
            var entity = ModelerEntities.ById(id);
            // The modeler is updated only when the layer actually changes, so a missing id or an
            // unchanged name sends nothing.
            if (entity is not null && entity.LayerName != layerName)
            {
                entity.LayerName = layerName;
                entities.Add(entity);
            }
            if (entities.Any())
            {
                _eyeShotModeler.AddOrUpdateEntities(entities.ToList());
            }
        }

        /// <summary>
        /// For an entity under a Case parent that is not a drilling, this appends the groups of
        /// intersecting carcass or rail entities that differ from the parent's group. Example:
        /// parent "A" with intersecting entities in "B" and "C" gives "A;B;C"; duplicates are not
        /// removed.
        /// </summary>
        private string GetDisplayGroup(DevDeptEyeshotEntities.BlockReference entity, DevDeptEyeshotEntities.BlockReference parent)
        {
            var displayGrp = parent.DisplayGroup();
            if (parent.Category() == ComponentCategory.Case && entity.Category() != ComponentCategory.Drilling)
            {
                var foundCategories = GetIntersectingEntities(entity)
                    .Where(x => x.Category() == ComponentCategory.Carcass || x.SubCategory() == ComponentSubCategory.Rail)
                    .Where(x => x.DisplayGroup() != parent.DisplayGroup())
                    .Select(x => x.DisplayGroup());
                if (foundCategories.IsUsable())
                {
                    displayGrp += $";{string.Join(";", foundCategories)}";
                }
            }
            return displayGrp;
        }

        /// <summary>
        /// Returns null when there is no ComponentId or no geometry could be loaded. Otherwise it
        /// builds a block named for this component, registers it with the modeler where the
        /// operation succeeds, and returns it.
        /// </summary>
        private async Task<DevDeptEyeshot.Block?> GetBlockForCaseComponent(CaseComponent? caseComponent)
        {
            if (caseComponent?.ComponentId is null)
            {
                return null;
            }

            var blocksCollection = await GetBlocksCollectionFormCache(caseComponent);
            if (blocksCollection.IsNotUsable()) return null;

            // Example: ComponentId "ab12" with no operation, drillings and fasteners mounted on
            // the parent, and UniqueReference "r1" gives "AB12_ROOTBLOCK_R1".
            var compId = caseComponent.Operation3D == Operation3D.None ? $"{caseComponent.ComponentId.ToUpper()}_ROOTBLOCK_" : caseComponent.UniqueReference.ToUpper();
            if (caseComponent.Drillings.IsUsable() && caseComponent.AreFastenersMountedOnParent)
            {
                compId += caseComponent.UniqueReference.ToUpper();
            }
            var blockName = compId;

            // Only template components that have an operation are marked "SCALED_BLOCK"; every
            // other block gets an empty description.
            var newBlock = new DevDeptEyeshot.Block(blockName, DevDeptGeometry.linearUnitsType.Millimeters)
            {
                // Need to reset the Description property as we are renaming the Root Block
                Description = caseComponent.Operation3D != Operation3D.None && caseComponent.IsTemplateComponent ? "SCALED_BLOCK" : string.Empty
            };

            switch (caseComponent.Operation3D)
            {
                case Operation3D.None:
                    // For fasteners mounted on the parent, the cached set holds none. They are
                    // added here to the per-instance block instead.
                    newBlock.Entities.AddRange(blocksCollection[0].Entities);
                    if (caseComponent.AreFastenersMountedOnParent)
                    {
                        var fasteners = await GetFastenersForEntity(caseComponent);
                        newBlock.Entities.AddRange(fasteners);
                    }
                    // The set sent to the modeler holds the loaded blocks with the first one
                    // replaced by the newly named block.
                    var blocks = new DevDeptEyeshot.BlockKeyedCollection(blocksCollection);
                    blocks.RemoveAt(0);
                    blocks.Insert(0, newBlock);
                    _eyeShotModeler.AddOrUpdateBlocks(blocks);
                    break;
                case Operation3D.Extrusion:
                    // When the operation yields null, nothing is sent to the modeler, and the
                    // block is still returned without entities.
                    var entity = ApplyExtrudeXOperation(blocksCollection, caseComponent.Size.X);
                    if (entity is not null)
                    {
                        newBlock.Entities.Add(entity);
                        _eyeShotModeler.AddOrUpdateBlock(newBlock);
                    }
                    break;
                case Operation3D.Scale:
                    var scaledEntity = ApplyScaleOperation(blocksCollection, caseComponent);
                    if (scaledEntity is not null)
                    {
                        newBlock.Entities.Add(scaledEntity);
                        _eyeShotModeler.AddOrUpdateBlock(newBlock);
                    }
                    break;
                case Operation3D.Spaced3Point:
                    newBlock.Entities.AddRange(Get3PointScaledEntities(blocksCollection, caseComponent.Size.X));
                    _eyeShotModeler.AddOrUpdateBlock(newBlock);
                    break;
                case Operation3D.Spaced9Point:
                    newBlock.Entities.AddRange(Get9PointScaledEntities(blocksCollection, caseComponent.Size.X, caseComponent.Size.Y));
                    _eyeShotModeler.AddOrUpdateBlock(newBlock);
                    break;
                case Operation3D.BaserackExtrusion:

                    // For BaseRack components whose length fits the rack pattern, the trim gets an
                    // extra 22.225 offset.
                    var addOn = ShiftRackExtrusionTrimm(caseComponent.Size.X, caseComponent) ? 22.225 : 0.0;
                    var clonedEntities = ApplyTrimmXOperation(blocksCollection, caseComponent.Size.X, addOn);
                    if (clonedEntities is not null)
                    {
                        newBlock.Entities.AddRange(clonedEntities);
                        _eyeShotModeler.AddOrUpdateBlock(newBlock);
                    }
                    break;
            }

            // This overrides any earlier description for castorboards that have an operation,
            // after the modeler call above.
            if (caseComponent.CategoryType == ComponentCategory.Castorboard && caseComponent.Operation3D != Operation3D.None)
            {
                newBlock.Description = "SCALED_CASTORBOARD";
            }

            await HideDrillingToolshapeSnapLineEntities(newBlock);

            return newBlock;
        }

        /// <summary>
        /// Returns true for BaseRack components whose length, less 0, 1 or 2 times
        /// AdditionalTopBottomRackSpace, is an even multiple of 44.45 within 0.1. Example: a length
        /// of 88.9 gives remainder 0 and quotient 2, so it returns true on the first pass.
        /// </summary>
        private bool ShiftRackExtrusionTrimm(double length, CaseComponent caseComponent)
        {
            if (caseComponent.SubCategoryType != ComponentSubCategory.BaseRack)
            {
                return false;
            }

            var additionalAppliedRackSpace = _constructionSettings.AdditionalTopBottomRackSpace;
            for (int i = 0; i < 3; i++)
            {
                // Decimal keeps the remainder exact; in double, 88.9 % 44.45 may not come out as
                // exactly 0.
                var lengthDecimal = (decimal)(length - (i * additionalAppliedRackSpace));
                if ((lengthDecimal % 44.45m).AlmostEqualToZero(0.1m)
                    && (lengthDecimal / 44.45m).IsEven())
                {
                    return true;
                }
            }

            return false;
        }

        private async Task<DevDeptEyeshot.BlockKeyedCollection> GetBlocksCollectionFormCache(CaseComponent caseComponent)
        {
            // The semaphore makes the cache lookup, loading and insertion one step, so two
            // concurrent requests cannot both load and insert the same asset.
            await _mySemaphoreSlim.WaitAsync();
            try
            {
                // With the cache disabled, the lookup is skipped, but the result is still stored
                // at the end.
                if (_enableBlockCache && _blockCache.TryGetValue(caseComponent.ComponentId, out DevDeptEyeshot.BlockKeyedCollection? cachedGeometry))
                {
                    return cachedGeometry;
                }

                var asset3dStream = await _componentDataService.GetAsset3DAsync(caseComponent.ComponentId);
                // A missing asset yields an empty collection, which GetBlockForCaseComponent
                // treats as "no block".
                if (asset3dStream is null) return [];

                DevDeptEyeshot.BlockKeyedCollection blocksCollection;

                try
                {
                    var memoryStream = new MemoryStream(asset3dStream.Content);

                    var readSTL = new DevDeptEyeshot.Translators.ReadFile(memoryStream, new Asset3DSerializer(), false);
                    readSTL.DoWork();
                    blocksCollection = readSTL.Blocks;
                }
                catch (Exception)
                {
                    throw;
                }

                // The names are copied to a list first, so the collection is not changed while it
                // is being enumerated. These blocks are removed so that the generated drilling and
                // tool-shape blocks added below replace them.
                foreach (var xi in blocksCollection.Where(x => x.Name.Contains("DRILLING") || x.Name.Contains("TOOLSHAPE") || x.Name.Contains("PARENT_SNAPPING") || x.Name.Contains("SPLIT_SNAPLINE")).ToList().Select(x => x.Name))
                {
                    blocksCollection.Remove(xi);
                }

                AddRegionOrSolidGeometry(blocksCollection, caseComponent.Operation3D);

                // Fasteners not mounted on the parent go into the shared root block. Mounted ones
                // are added per instance in GetBlockForCaseComponent.
                if (!caseComponent.AreFastenersMountedOnParent)
                {
                    var fasteners = await GetFastenersForEntity(caseComponent);
                    blocksCollection[blocksCollection.RootBlockName].Entities.AddRange(fasteners);
                }

                await AddPianoHingeFastener(caseComponent, blocksCollection);

                AddDrillingEntities(caseComponent, blocksCollection);
                AddToolShapeEntities(caseComponent, blocksCollection);

                // The cache is keyed only by ComponentId, so later components with the same id
                // reuse the fasteners, drillings and tool shapes built from the first one.
                _blockCache.TryAdd(caseComponent.ComponentId, blocksCollection);

                return blocksCollection;
            }
            finally
            {
                // The semaphore is released even when reading the asset throws, so later callers
                // are not blocked.
                _mySemaphoreSlim.Release();
            }
        }

        /// <summary>
        /// Adds a tool-shape block, taking the custom shape over the standard one, and inserts it
        /// into the root block through a hidden reference. Nothing is added when there is no shape
        /// or it yields no entities.
        /// </summary>
        private static void AddToolShapeEntities(CaseComponent caseComponent, DevDeptEyeshot.BlockKeyedCollection blocks)
        {
            var toolShape = caseComponent.CustomToolShape ?? caseComponent.ToolShape;

            if (toolShape is null)
            {
                return;
            }

            var childEntities = GenerateToolShapeEntities(toolShape);

            if (childEntities.Count == 0)
            {
                return;
            }

            // The name contains "TOOLSHAPE", so if such a block is read back from an asset, the
            // filter in GetBlocksCollectionFormCache strips it.
            var toolShapeBlockName = $"{caseComponent.ComponentId}|#|TOOLSHAPE";
            DevDeptEyeshot.Block blockPoint = new(toolShapeBlockName, DevDeptGeometry.linearUnitsType.Millimeters);
            blockPoint.Entities.AddRange(childEntities);
            blocks.Add(blockPoint);

            var rootBlock = blocks[blocks.RootBlockName].Entities;
            // The reference is invisible and on the "TOOLSHAPE" layer, so the shape travels with
            // the component without being drawn.
            var toolShapeBlock = new DevDeptEyeshot.Entities.BlockReference(toolShapeBlockName) { Visible = false, LayerName = "TOOLSHAPE" };
            rootBlock.Add(toolShapeBlock);
        }
    }
}
