/*
 * Builds and places Eyeshot geometry for case parts. It stretches profiles made of middle, edge
 * and corner blocks to a target width or width and height, and builds one placement transformation
 * per block reference from an explicit matrix, a case view or a parent entity. It also removes the
 * children of named parents and works out rivet positions along an extrusion. The two scaling
 * helpers read piece sizes from the first entity of the MID and EDGE or CORNER blocks, clone every
 * piece referenced by the root block, stretch the middle pieces and push the outer pieces outward
 * so the whole profile reaches the requested size.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using BoundingBox = MILAVEX.CaseDesigner.Core.EyeShot.BoundingBox;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    public partial class EyeShotModelerService : IEyeShotModelerService
    {
        /// <summary>
        /// Returns an empty list when the MID or EDGE block is missing or unusable, or when no
        /// block name contains "ROOT"; otherwise it returns one cloned Brep per MID or EDGE
        /// reference.
        /// </summary>
        private static List<Entity> Get3PointScaledEntities(devDept.Eyeshot.BlockKeyedCollection readFileBlocks, double width)
        {
            var middle = readFileBlocks.FirstOrDefault(x => x.Name.Contains("MID", StringComparison.OrdinalIgnoreCase));
            if (middle == null || middle.Entities.IsNotUsable())
            {
                return new List<Entity>();
            }

            var edge = readFileBlocks.FirstOrDefault(x => x.Name.Contains("EDGE", StringComparison.OrdinalIgnoreCase));
            if (edge == null || edge.Entities.IsNotUsable())
            {
                return new List<Entity>();
            }

            // Regen is called before reading BoxSize so the box reflects the block's geometry;
            // sizes are rounded to 0.1.
            edge.Entities.First().Regen();

            double edgeWidth = Math.Round(edge.Entities.First().BoxSize.X, 1);

            middle.Entities.First().Regen();

            double midWidth = Math.Round(middle.Entities.First().BoxSize.X, 1);

            // Example: width 100, edgeWidth 10, midWidth 20 gives (100 - 20 - 20) / 2 = 30; the
            // middle is scaled by 80 / 20 = 4 to 80 wide, so each half grows by 30 and each edge
            // moves out 30 to stay flush.
            double translationDistance = (width - (2 * edgeWidth) - midWidth) / 2;

            var returnEntities = new List<Entity>();
            
            var root = readFileBlocks.FirstOrDefault(x => x.Name.Contains("ROOT"));
            if (root == null)
            {
                return returnEntities;
            }

            // The loop casts each root entity to BlockReference, so any other entity type in the
            // root block throws InvalidCastException.
            foreach (BlockReference entity in root.Entities)
            {
                string blockName = entity.BlockName.ToUpper();

                Transformation transform = entity.Transformation;

                // The rounded center decides the side: negative X is the left edge, while zero or
                // positive X moves right.
                Point3D center = entity.Center().Round();

                // The clone is looked up by the upper-cased block name and cast to Brep; a
                // reference whose block has no entities is skipped.
                var newEntity = (Brep)readFileBlocks[blockName].Entities.FirstOrDefault()?.CloneWithEntityData();
                if (newEntity == null)
                {
                    continue;
                }

                // Move the entity by the transformation of the Reference.
                newEntity.TransformBy(transform);

                // MID is tested before EDGE, so a name containing both is treated as middle, and
                // names matching neither are dropped from the result.
                if (blockName.Contains("MID"))
                {
                    // Scale the width by the difference between the new size and the middle size.
                    newEntity.Scale((width - (2 * edgeWidth)) / midWidth, 1, 1);

                    // Add to the list
                    returnEntities.Add(newEntity);

                    // Move on
                    continue;
                }

                if (blockName.Contains("EDGE"))
                {
                    // Translate the edge the translationDistance either + or - depending on the x position.
                    newEntity.Translate(center.X < 0 ? -translationDistance : translationDistance, 0, 0);

                    // Add to the list
                    returnEntities.Add(newEntity);
                }
            }

            return returnEntities;
        }
        
        /// <summary>
        /// Handles a three-by-three layout: four corners move diagonally, the middle scales in X
        /// and Y, and the side and top/bottom pieces scale in one axis and move outward. The middle
        /// and edge pieces are then united into one Brep. Example: width 200, height 100, 10×10
        /// corners and a 20×20 middle give xTranslation 80, yTranslation 30, midScale 9 and
        /// edgeScale 4.
        /// </summary>
        private static List<Entity> Get9PointScaledEntities(devDept.Eyeshot.BlockKeyedCollection readFileBlocks, double width, double height)
        {
            var middle = readFileBlocks.FirstOrDefault(x => x.Name.Contains("MID", StringComparison.OrdinalIgnoreCase));
            if (middle == null || middle.Entities.IsNotUsable())
            {
                return new List<Entity>();
            }

            // Unlike the 3-point version, no EDGE block is required up front; edge sizes are taken
            // from the middle block's width and height.
            var corner = readFileBlocks.FirstOrDefault(x => x.Name.Contains("CORNER", StringComparison.OrdinalIgnoreCase));
            if (corner == null || corner.Entities.IsNotUsable())
            {
                return new List<Entity>();
            }

            corner.Entities.First().Regen();

            // Capture the size of the corner plus the thickness
            double cornerWidth = Math.Round(corner.Entities.First().BoxSize.X, 1);
            double cornerHeight = Math.Round(corner.Entities.First().BoxSize.Y, 1);

            middle.Entities.First().Regen();

            // Capture the width
            double midWidth = Math.Round(middle.Entities.First().BoxSize.X, 1);
            double midHeight = Math.Round(middle.Entities.First().BoxSize.Y, 1);

            double xTranslation = (width - (2 * cornerWidth) - midWidth) / 2;
            double yTranslation = (height - (2 * cornerHeight) - midHeight) / 2;
            
            // Calculate the scaling factor for the middle and edges
            double edgeScale = (height - (2 * cornerHeight)) / midHeight;
            double midScale = (width - (2 * cornerWidth)) / midWidth;

            //create a collection to hold the mid sections for creating the boolean union 
            List<Brep> midSections = new List<Brep>();

            var returnEntities = new List<Entity>();

            // The root is taken as the first block in the collection rather than by name.
            var root = readFileBlocks[0];
            
            foreach (BlockReference entity in (root.Entities))
            {
                string blockName = entity.BlockName.ToUpper();

                Transformation transform = entity.Transformation;
                
                Point3D center = entity.Center().Round();

                var newEntity = (Brep)readFileBlocks[blockName].Entities.FirstOrDefault()?.CloneWithEntityData();
                if (newEntity == null)
                {
                    continue;
                }

                // Move the entity by the transformation of the part.
                newEntity.TransformBy(transform);

                // A corner moves by ±xTranslation and ±yTranslation from the signs of its rounded
                // center; a zero coordinate counts as positive.
                if (blockName.Contains("CORNER"))
                {
                    //offset by the difference from mid to width, to make the whole case the correct size

                    Vector3D translate = new Vector3D(center.X < 0 ? -xTranslation : xTranslation,
                        center.Y < 0 ? -yTranslation : yTranslation, 0);

                    newEntity.Translate(translate);
                    returnEntities.Add(newEntity);

                    continue;
                }

                // The middle piece is scaled on both axes by the same ratios as midScale and
                // edgeScale and is kept aside for the union rather than added directly.
                if (blockName.Contains("MID"))
                {
                    // Scale the width and height by the difference between the new size and the middle size.
                    newEntity.Scale((width - (2 * cornerWidth)) / midWidth, (height - (2 * cornerHeight)) / midHeight, 1);

                    midSections.Add(newEntity);

                    continue;
                }

                // Edges are sorted by rounded center: X below zero is the left side, X above zero
                // the right side, and X of exactly zero a top or bottom piece. Sides stretch in Y
                // by edgeScale and top/bottom pieces stretch in X by midScale.
                if (blockName.Contains("EDGE"))
                {
                    if (center.X < 0)
                    {
                        // Scale the height by the difference between the new size and the middle height.
                        newEntity.Scale(1, edgeScale, 1);

                        // The left middle sections' offset is the width of the - x offset.
                        newEntity.Translate(-xTranslation, 0, 0);
                    }
                    else if (center.X > 0)
                    {
                        // Scale the height by the difference between the new size and the middle height.
                        newEntity.Scale(1, edgeScale, 1);

                        // The right middle sections' offset is the width of the + x offset.
                        newEntity.Translate(xTranslation, 0, 0);
                    }
                    else
                    {
                        // Scale the width by the difference between the new size and the middle width.
                        newEntity.Scale(midScale, 1, 1);

                        // The bottom or top middle sections' offset is the height of the + or - y offset.
                        if (center.Y < 0)
                        {
                            newEntity.Translate(0, -yTranslation, 0);
                        }
                        else
                        {
                            newEntity.Translate(0, yTranslation, 0);
                        }
                    }

                    midSections.Add(newEntity);
                }
            }

            // When no middle or edge pieces were found, only the corners are returned.
            if (midSections.IsNotUsable())
            {
                return returnEntities;
            }

            // The union folds every piece into midSections[0]; each step must yield exactly one
            // Brep. On the first failure the loop stops, and the partly united middle is dropped,
            // so only the corners are returned.
            bool unionFailed = false;

            //do boolean union for every middle section input
            for (int i = 1; i < midSections.Count; i++)
            {
                Brep[] tempUnion = Brep.Union(midSections[0], midSections[i]);
                if (tempUnion.IsUsable() && tempUnion.Length == 1)
                {
                    midSections[0] = tempUnion.First();
                    continue;
                }

                unionFailed = true;
                break;
            }

            if (!unionFailed)
            {
                // The united middle is inserted first, ahead of the corners.
                returnEntities.Insert(0, midSections[0]);
            }
            return returnEntities;
        }

        /// <summary>
        /// Collects the Ids of modeler entities whose parent reference equals any given name and
        /// removes them in one call; an empty name list returns at once.
        /// </summary>
        private void RemoveChildEntities(IList<string> parentEntityNames)
        {
            if (!parentEntityNames.Any()) return;

            var childEntityNames = ModelerEntities
                .Where(x => parentEntityNames.Any(s => x.ParentReference() == s))
                .Select(x => x.Id())
                .ToList();
            
            RemoveEntities(childEntityNames);
        }
        
        /// <summary>
        /// Picks a placement for each case view: a translation along Z by half the matching inside
        /// dimension (Z for Top/Bottom, X for Left/Right, Y for Front/Back) combined with rotations
        /// that turn it onto that face. Front has no rotation, and any other view value yields
        /// null.
        /// </summary>
        private Transformation GetViewBasedTransformation(CaseView view)
        {
            IDocument document = _documentManagerService.ActiveDocument;

            var viewTransformation = view switch
            {
                CaseView.Top => Transformation.CreateRotation(Utility.DegToRad(90), Vector3D.AxisX) * Transformation.CreateTranslation(0, 0, document.InsideDimension.Z / 2),

                CaseView.Bottom => Transformation.CreateRotation(Utility.DegToRad(270), Vector3D.AxisX) *
                                   Transformation.CreateRotation(Utility.DegToRad(180), Vector3D.AxisZ) *
                                   Transformation.CreateTranslation(0, 0, document.InsideDimension.Z / 2),

                CaseView.Left => Transformation.CreateRotation(Utility.DegToRad(270), Vector3D.AxisY) *
                                 Transformation.CreateRotation(Utility.DegToRad(270), Vector3D.AxisZ) *
                                 Transformation.CreateTranslation(0, 0, document.InsideDimension.X / 2),

                CaseView.Right => Transformation.CreateRotation(Utility.DegToRad(90), Vector3D.AxisY) *
                                  Transformation.CreateRotation(Utility.DegToRad(90), Vector3D.AxisZ) *
                                  Transformation.CreateTranslation(0, 0, document.InsideDimension.X / 2),

                CaseView.Front => Transformation.CreateTranslation(0, 0, document.InsideDimension.Y / 2),

                CaseView.Back => Transformation.CreateRotation(Utility.DegToRad(180), Vector3D.AxisY) *
                                 Transformation.CreateRotation(Utility.DegToRad(180), Vector3D.AxisZ) *
                                 Transformation.CreateTranslation(0, 0, document.InsideDimension.Y / 2),

                _ => null
            };

            return viewTransformation;
        }
        
        /// <summary>
        /// Returns identity for components on the Default face; otherwise it lifts the child to the
        /// parent's rounded maximum Z. For Brake or Battery parents it also shifts by the parent's
        /// rounded minimum Y.
        /// </summary>
        private Transformation GetParentFaceTransformation(BlockReference entity, BlockReference parent)
        {
            var defaultParentFace = entity.CaseComponent().DefaultParentFace;

            if(defaultParentFace == ParentFace.Default) return Transformation.CreateIdentity();
            
            // Fastener-layer entities are left out so fasteners do not enlarge the parent's box.
            var parentEntities = _eyeShotModeler.ModelBlocks[parent.BlockName].Entities.Where(x => x.LayerName != LayerNames.Fastener).ToList();
            
            // Entities without a computed box are regenerated first so BoundingBox has values for
            // every one.
            parentEntities.Where(x => x.BoxMin == null).ToList().ForEach(x => x.Regen());

            var parentBoundingBox = parentEntities.BoundingBox();
            var parentMaxZ = parentBoundingBox.BoxMax.Round().Z;
            var parentSubCategory = parent.SubCategory();
            var yDelta = parentSubCategory is ComponentSubCategory.Brake or ComponentSubCategory.Battery ? parentBoundingBox.BoxMin.Round().Y : 0;

            return Transformation.CreateTranslation(0, yDelta, parentMaxZ);
        }
        
        /// <summary>
        /// This method applies transformations to entities based on their different properties.
        /// </summary>
        /// <param name="entity"> Entity to apply transformations on. </param>
        /// <param name="args"> Entity arguments holding information on entity transformations. </param>
        private void ApplyEntityTransformations(ref BlockReference entity, AddEntityArgs args)
        {
            BlockReference parentEntity = null;

            // An explicit transformation replaces every other step: no parent lookup, offsets or
            // rotations are applied.
            if (args.Transformation != null)
            {
                entity.TransformBy(args.Transformation);
                return;
            }

            Transformation entityTransformation;

            // A parent reference naming a CaseView (case-insensitive) uses the view transform;
            // parentEntity stays null, so the insertion-on-view step below is skipped.
            if (args.ParentReference.IsDefined<CaseView>())
            {
                entityTransformation = GetViewBasedTransformation((CaseView)Enum.Parse(typeof(CaseView), args.ParentReference, true));
            }
            else
            {
                // An Id not found among modeler entities clears args.ParentReference and falls
                // back to FindParent with the view insertion point. If that also finds nothing, an
                // exception is thrown.
                var refParent = ModelerEntities.GetEntityById(args.ParentReference);
                if(refParent == null) args.ParentReference = null;
                else parentEntity = refParent;

                parentEntity ??= FindParent(entity, args.InsertionPointOnView);

                if(parentEntity == null) 
                    throw new Exception($"No Parent could be found for Entity {entity.Id()} in function {nameof(ApplyEntityTransformations)}");

                entityTransformation = parentEntity.Transformation;

                // The parent Id is written to the component only when it has no parent reference
                // yet, so an existing link is kept.
                if (entity.ParentReference().IsNotUsable())
                {
                    entity.CaseComponent().ParentReference = parentEntity.Id();
                }

                entityTransformation *= GetParentFaceTransformation(entity, parentEntity);
            }
            
            // An insertion point at the origin adds nothing, so it is skipped.
            if (args.InsertionPointOnParent != null && !args.InsertionPointOnParent.Equals(Point3D.Origin))
            {
                entityTransformation *= Transformation.CreateTranslation(args.InsertionPointOnParent.AsVector);
            }

            if (args.InsertionPointOnView != null && parentEntity != null)
            {
                // Needs a parent entity, so it is skipped for a view-based parent.
                Point2D parentCenter = parentEntity.Center2D();
                Point2D parentInsertionPoint = parentEntity.InsertionPoint2D();

                // The expression reduces to view point minus parent insertion point; e.g. (50, 30)
                // minus (20, 10) gives (30, 20).
                Vector2D translationVector = (args.InsertionPointOnView - parentCenter - (parentInsertionPoint - parentCenter)).AsVector;
                // Parents oriented InZ use their rotation plus 180, normalized, so the offset
                // follows the flipped parent.
                double angle = parentEntity.GetOrientation() == Orientation.InZ ? 
                               (parentEntity.RotationAngle() + 180).NormalizeRotationAngle() : parentEntity.RotationAngle();

                // Angles at or below MaxFloatDifferenceValue leave the vector unrotated.
                if (angle > MaxFloatDifferenceValue)
                {
                    translationVector.TransformBy(Transformation.CreateRotation(Utility.DegToRad(angle), Vector3D.AxisZ));
                }
                entityTransformation *= Transformation.CreateTranslation(translationVector);
            }

            // Default-face components are flipped 180°: about Y when RotationInZ is null, 0 or
            // 180, otherwise about X. RotationInZ 90, for example, flips about X.
            if (entity.CaseComponent().DefaultParentFace == ParentFace.Default)
            {
                var axis =
                    args.RotationInZ is null or 0 or 180
                        ? Vector3D.AxisY
                        : Vector3D.AxisX;
                
                entityTransformation *= Transformation.CreateRotation(Utility.DegToRad(180), axis);
            }

            // The normalized Z angle is written back to args and stored as the component's
            // Rotation.
            if (args.RotationInZ != null && args.RotationInZ != 0)
            {
                args.RotationInZ = ((double)args.RotationInZ).NormalizeRotationAngle();
                entityTransformation *= Transformation.CreateRotation(Utility.DegToRad((double)args.RotationInZ),
                    Vector3D.AxisZ);

                entity.CaseComponent().Rotation = (double)args.RotationInZ;
            }

            // X and Y rotations are normalized and applied after Z, but unlike Z they are not
            // stored on the component.
            if (args.RotationInX != null && args.RotationInX != 0)
            {
                args.RotationInX = ((double)args.RotationInX).NormalizeRotationAngle();
                entityTransformation *=
                    Transformation.CreateRotation(Utility.DegToRad((double)args.RotationInX), Vector3D.AxisX);
            }
            
            if (args.RotationInY != null && args.RotationInY != 0)
            {
                args.RotationInY = ((double)args.RotationInY).NormalizeRotationAngle();
                entityTransformation *=
                    Transformation.CreateRotation(Utility.DegToRad((double)args.RotationInY), Vector3D.AxisY);
            }

            // The vector rotation is applied last and saved on the component.
            if (args.VectorRotation != null)
            {
                var rotation = (VectorRotation)args.VectorRotation;
                entityTransformation *=
                    Transformation.CreateRotation(Utility.DegToRad(rotation.Angle), rotation.Vector3D);
                
                entity.CaseComponent().VectorRotation = rotation;
            }
            
            // All steps are combined into one matrix and applied to the entity in a single
            // TransformBy.
            entity.TransformBy(entityTransformation);
        }

        /// <summary>
        /// Returns rivet offsets measured from the extrusion's center: both end rivets first, then
        /// any between them.
        /// </summary>
        public List<double> GetExtrusionFastenerPositions(double extrusionLength)
        {
            List<double> returnList = new List<double>();

            // Lengths not above MinExtrusionLengthForRivets return an empty list.
            if (extrusionLength >  _extrusionRivetSettings.MinExtrusionLengthForRivets)
            {
                // Example with side 20, minimum gap 50 and maximum gap 100: a length of 60 is
                // below 90, so one rivet sits at the center (0).
                if (extrusionLength <
                    2 * _extrusionRivetSettings.MinRivetDistanceSide + _extrusionRivetSettings.MinRivetDistanceBetween)
                {
                    returnList.Add(0);
                }
                else
                {
                    // End rivets sit MinRivetDistanceSide in from each end; length 150 gives -55
                    // and 55.
                    returnList.Add(_extrusionRivetSettings.MinRivetDistanceSide - extrusionLength / 2);
                    returnList.Add(extrusionLength - _extrusionRivetSettings.MinRivetDistanceSide - extrusionLength / 2);

                    // Between 90 and 140 only the two end rivets remain; at 140 and above,
                    // interior rivets are added.
                    if (extrusionLength >= 2 * _extrusionRivetSettings.MinRivetDistanceSide + _extrusionRivetSettings.MaxRivetDistanceBetween)
                    {
                        double remainderLength = extrusionLength - (2 * _extrusionRivetSettings.MinRivetDistanceSide);
                        
                        // Up to 2 × (side + max gap), here 240, a single rivet goes midway; length
                        // 150 gives 110 / 2 + 20 - 75 = 0.
                        if (extrusionLength <= 2 * (_extrusionRivetSettings.MinRivetDistanceSide + _extrusionRivetSettings.MaxRivetDistanceBetween))
                        {
                            returnList.Add(remainderLength / 2 + _extrusionRivetSettings.MinRivetDistanceSide - extrusionLength / 2);
                        }
                        else
                        {
                            // Longer extrusions get enough interior rivets to keep gaps at or
                            // below the maximum. For length 300, the remainder 260 gives ceil(1.6)
                            // = 2 rivets.
                            double quotient = Math.Ceiling(remainderLength / _extrusionRivetSettings.MaxRivetDistanceBetween - 1);
                            // The gap is rounded to 0.1 (260 / 3 → 86.7), so positions come out at
                            // -43.3 and 43.4 rather than exactly symmetric.
                            double newBetween = Math.Round(remainderLength / (quotient + 1), 1);
                            for (double i = 1; i <= quotient; i++)
                            {
                                double newLocation = _extrusionRivetSettings.MinRivetDistanceSide + i * newBetween -
                                                     extrusionLength / 2;
                                returnList.Add(newLocation);
                            }
                        }
                    }
                }
            }
            return returnList;
        }
    }
}
