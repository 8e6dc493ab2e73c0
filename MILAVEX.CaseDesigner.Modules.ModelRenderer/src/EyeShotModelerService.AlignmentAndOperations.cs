/*
 * Places components relative to parent components and reshapes component geometry. Parents are
 * found in three ways: by a 2D point inside a view, by casting a ray from an entity's insertion
 * point, or by overlap in every view the entity relates to, which yields translation vectors that
 * snap it onto a parent's min or max face. Each path first filters `ModelerEntities` through
 * `IsAllowedParent` and measures parents with `BoundingBoxWithoutFasteners` over
 * `_eyeShotModeler.ModelBlocks`. The static helpers scale, extrude or trim the geometry of the
 * first block in a block collection about the X origin.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using AsyncAwaitBestPractices;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using Entity = devDept.Eyeshot.Entities.Entity;
using Point2D = devDept.Geometry.Point2D;
using Point3D = devDept.Geometry.Point3D;
using Vector2D = devDept.Geometry.Vector2D;
using Vector3D = devDept.Geometry.Vector3D;
#pragma warning disable CS0436


namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
	public partial class EyeShotModelerService : IEyeShotModelerService
	{
		#region Public Methods

		/// <summary>
		/// Candidates must pass the allowed-parent rules, belong to the entity's view, differ from
		/// the input and have a 2D bounding box containing the point. When nothing usable remains
		/// the result is null, and a single candidate is returned directly. A candidate that is not
		/// a BlockReference also comes back as null.
		/// </summary>
		public BlockReference FindParent(Entity input, Point2D insertionPointOnView)
		{
			var view = input.ViewOrientation();

			var entities = GetAllowedParentIds(input.AllowedParents()) //
				.ByView(view) //
				.OriginalEntities() //
				.Where(x => x.Id() != input.Id() && x.Bounding2D().Contains(insertionPointOnView))
				.ToList();

			if (!entities.IsUsable())
			{
				return null;
			}

			if (entities.Count() == 1)
			{
				return entities.First() as BlockReference;
			}

			// Top, Left and Back prefer the smallest BoxMin on their axis, while Bottom, Right and
			// Front prefer the largest BoxMax. Ties are broken by the 2D distance from the point
			// to the candidate's insertion point, and an unlisted view throws.
			var parent = view switch
			{
				CaseView.Top => entities.OrderBy(x => x.BoxMin.Y).ThenBy(x => Math.Abs(Point2D.Distance(insertionPointOnView, x.InsertionPoint2D()))).First(),
				CaseView.Bottom => entities.OrderByDescending(x => x.BoxMax.Y).ThenBy(x => Math.Abs(Point2D.Distance(insertionPointOnView, x.InsertionPoint2D()))).First(),
				CaseView.Left => entities.OrderBy(x => x.BoxMin.X).ThenBy(x => Math.Abs(Point2D.Distance(insertionPointOnView, x.InsertionPoint2D()))).First(),
				CaseView.Right => entities.OrderByDescending(x => x.BoxMax.X).ThenBy(x => Math.Abs(Point2D.Distance(insertionPointOnView, x.InsertionPoint2D()))).First(),
				CaseView.Front => entities.OrderByDescending(x => x.BoxMax.Z).ThenBy(x => Math.Abs(Point2D.Distance(insertionPointOnView, x.InsertionPoint2D()))).First(),
				CaseView.Back => entities.OrderBy(x => x.BoxMin.Z).ThenBy(x => Math.Abs(Point2D.Distance(insertionPointOnView, x.InsertionPoint2D()))).First(),
				_ => throw new ArgumentOutOfRangeException(nameof(view))
			};

			return parent as BlockReference;
		}

		/// <summary>
		/// Each alignment result is ignored, so one entity that finds no parent does not stop the
		/// rest.
		/// </summary>
		public void AlignEntitiesToClosestParent()
		{
			foreach (var userAddedEntity in ModelerEntities.UserAddedEntities().Ids())
			{
				AlignEntityToClosestParent(userAddedEntity);
			}
		}

		/// <summary>
		/// Vectors are applied one after another, one per aligned view. The method always returns
		/// true, even when no vector was found.
		/// </summary>
		public bool AlignEntityToClosestParent(string entityId)
		{
			var alignmentVectors = GetEntityAlignmentVectorsToClosestParent(entityId);
			foreach (var vector3D in alignmentVectors)
			{
				MoveEntity(entityId, vector3D, false);
			}

			return true;
		}

		/// <summary>
		/// An unknown id yields an empty list. A view where no parent overlaps adds no vector, so
		/// the list can be shorter than the number of related views.
		/// </summary>
		public List<Vector3D> GetEntityAlignmentVectorsToClosestParent(string entityId)
		{
			var entity = ModelerEntities.ById(entityId);
			if (entity is null)
			{
				return new List<Vector3D>();
			}

			var vectors = new List<Vector3D>();

			var orientations = entity.RelatedViewOrientations();
			foreach (var view in orientations)
			{
				Vector3D viewVector = view.ToVector3D();
				// The entity's box, without fasteners, is flattened to the view's rectangle so it
				// can be overlap-tested against parents in the same view.
				var entityBounding2D = GetBoundingBoxWithoutFasteners(entityId).RectangleBoundingBox(view);


				var possibleParents = ModelerEntities //
					.ByAllowedParents(entity.AllowedParents()) //
					.Where(x => x.RelatedViewOrientations().Contains(view)) //
					.OriginalEntities() //
					.Where(x => x.Id() != entity.Id()) //
					.Where(x => x.Bounding2D(view).DoOverlap(entityBounding2D)) //
					.Cast<BlockReference>();

				if (possibleParents.Any())
				{
					var caseComponent = entity.CaseComponent();
					// Only for a Min default face are the candidates narrowed by the Case-category
					// condition before the target face is picked.
					if (caseComponent.DefaultParentFace == ParentFace.Min)
					{
						possibleParents = possibleParents.Reduce(x => x.Category() != ComponentCategory.Case);
					}

					// Each parent box adds two scalars, the dot products of its min and max
					// corners with the view vector. Min or Max over these gives the outermost face
					// along that axis.
					var possibleParentsBoundingBoxes = possibleParents //
						.Select(x => x.BoundingBoxWithoutFasteners(_eyeShotModeler.ModelBlocks, true)) //
						.SelectMany(bb => new[] { bb.BoxMin.AsVector * viewVector, bb.BoxMax.AsVector * viewVector });

					// If entity.DefaultParentFace == ParentFace.Min, we want to select the min from the possible parents
					//   ParentFace.Max -> Max
					double targetProjectionValue = caseComponent.DefaultParentFace == ParentFace.Min
						? possibleParentsBoundingBoxes.Min()
						: possibleParentsBoundingBoxes.Max();

					// Despite the variable name, this is the entity's own insertion point. Its dot
					// product with the view vector scales the view vector, so only its component
					// along the view axis is kept.
					var selectedParentInsertionPoint = entity.InsertionPoint().AsVector;
					var selectedParentProjectedInsertionPoint = (selectedParentInsertionPoint * viewVector * viewVector).AsPoint;

					var desiredParentProjectedInsertionPoint = (viewVector * targetProjectionValue).AsPoint;

					// For example, with a view vector (0,0,1), parent faces at z 10 and 50, the
					// Max face and an insertion point (3,4,20), the points are (0,0,20) and
					// (0,0,50), giving the move (0,0,30).
					var vector = new Vector3D(selectedParentProjectedInsertionPoint, desiredParentProjectedInsertionPoint);
					vectors.Add(vector);
				}
			}

			return vectors;
		}

		public BlockReference FindParentByRayTrace(BlockReference entity)
		{
			// The default direction is transformed by the entity's transformation, so the ray
			// follows the entity's current rotation.
			var rayDirection = entity.DefaultVectorRotation().Vector3D;
			Vector3D vector3D = rayDirection; vector3D.TransformBy(entity.Transformation);

			return FindParentByRayTrace(entity.InsertionPoint(), vector3D, entity.AllowedParents());
		}

		/// <summary>
		/// The ray is the segment from the insertion point to the insertion point plus the vector,
		/// so the vector's length limits how far parents are searched. The hit with the smallest
		/// distance wins, and the result is null when no candidate box is hit.
		/// </summary>
		public BlockReference FindParentByRayTrace(Point3D insertionPoint, Vector3D rayTraceVector, AllowedParents allowedParents, string parentComponentId = null)
		{
			IEnumerable<BlockReference> possibleParents = ModelerEntities //
				.Where(x => IsAllowedParent(x, allowedParents)) //
				.WhereIf(parentComponentId.IsUsable(), x => x.ComponentId() == parentComponentId) //
				.OriginalEntities().Cast<BlockReference>();

			if (!possibleParents.Any())
			{
				return null;
			}

			var closestDistance = double.MaxValue;
			var parentId = string.Empty;
			foreach (var parent in possibleParents)
			{
				var distance = default(double);
				if (GetRayIntersectionDistanceToEntity(parent, insertionPoint, rayTraceVector, out distance))
				{
					if (distance < closestDistance)
					{
						closestDistance = distance;
						parentId = parent.Id();
					}
				}
			}

			if (!parentId.IsUsable())
			{
				return null;
			}
			return possibleParents.ById(parentId) as BlockReference;
		}

		/// <summary>
		/// Returns false when either id is unknown. Otherwise it applies the entity's own
		/// allowed-parent rules to the parent.
		/// </summary>
		public bool IsEntityAllowedOnParent(string entityId, string parentId)
		{
			var entity = ModelerEntities.ById(entityId);
			if (entity is null)
			{
				return false;
			}

			var parent = ModelerEntities.ById(parentId);
			if (parent is null)
			{
				return false;
			}

			return IsAllowedParent(parent, entity.AllowedParents());
		}

		#endregion


		#region Static Methods

		/// <summary>
		/// A null rule set falls back to the defaults. A match in any one usable list of
		/// categories, subcategories or component ids is enough, and lists that are not usable are
		/// skipped.
		/// </summary>
		private static bool IsAllowedParent(Entity entity, AllowedParents ap)
		{
			ap ??= AllowedParents.Default();

			if (ap.Categories.IsUsable() && ap.Categories.Contains(entity.Category()))
			{
				return true;
			}

			if (ap.SubCategories.IsUsable() && ap.SubCategories.Contains(entity.SubCategory()))
			{
				return true;
			}

			if (ap.ComponentIds.IsUsable() && ap.ComponentIds.Contains(entity.ComponentId()))
			{
				return true;
			}

			return false;
		}

		private bool GetRayIntersectionDistanceToEntity(BlockReference entity, Point3D rayOrigin, Vector3D rayDirection, out double distance)
		{
			// Only the parent's box without fasteners is tested, not its actual surfaces.
			var segment = new Segment3D(rayOrigin, rayOrigin + rayDirection);

			var boundingBox = entity.BoundingBoxWithoutFasteners(_eyeShotModeler.ModelBlocks, true);
			var entityIntersectsVectorSegment = segment.IntersectWith(boundingBox.BoxMin, boundingBox.BoxMax, out var newDistance);

			distance = newDistance;
			return entityIntersectsVectorSegment;
		}

		private static Entity ApplyScaleOperation(BlockKeyedCollection blocks, CaseComponent caseComponent)
		{
			// Only the first entity of the first block is used. If it is not a BlockReference, or
			// contains no Brep, Solid or Mesh, the result is null.
			var block0 = blocks[0].Entities.First() as BlockReference;
			if (block0 == null)
			{
				return null;
			}

			var explodedBlock = block0.ExplodeDeep(blocks, false).FirstOrDefault(x => x is Brep or Solid or Mesh);
			if (explodedBlock == null)
			{
				return null;
			}

			var result = explodedBlock switch
			{
				Mesh => explodedBlock.Clone() as Mesh,
				Solid => explodedBlock.Clone() as Solid,
				_ => explodedBlock.Clone() as Brep
			};

			if (result == null)
			{
				return null;
			}

			// Regenerating before reading BoxSize, and again after scaling, keeps the box and
			// Center in step with the geometry.
			result.Regen(1);

			// For example, a target Size.X of 200 and a box width of 50 give scaleX 4. Y is scaled
			// only when the Operation3D description contains a Y.
			var scaleX = caseComponent.Size.X / result.BoxSize.X;
			var scaleY = caseComponent.Operation3D.GetEnumDescription().ToUpperInvariant().Contains('Y') ? caseComponent.Size.Y / result.BoxSize.Y : 1;

			if (scaleX == 0 || scaleY == 0)
			{
				return null;
			}

			result.Scale(scaleX, scaleY, 1);
			result.Regen(1);
			// The vector runs from the shape's center to the origin, which centers the shape in X.
			// The Y shift is kept only when Operation3D is exactly Y.
			var translationVector = new Vector2D(result.Center(round: false), Point2D.Origin);

			if (caseComponent.Operation3D != Operation3D.Y)
			{
				translationVector.Y = 0;
			}

			// Move based on X and Y lengths
			result.Translate(translationVector.X, translationVector.Y, 0);
			return result;
		}

		private static Solid ApplyExtrudeXOperation(BlockKeyedCollection blocks, double length)
		{
			var block0 = blocks[0].Entities.First() as BlockReference;
			if (block0 == null)
			{
				return null;
			}

			var region = block0.GetEntities(blocks).OfType<Region>().FirstOrDefault();
			if (region == null)
			{
				return null;
			}

			// The copy of the region takes the block's transformation, so the extrusion starts
			// where the region is placed in the block.
			var extrudedSolid = (region.Clone() as Region)!;
			extrudedSolid.TransformBy(block0.Transformation);

			// The extrusion runs along +X by length. Shifting back by half centers it, so a length
			// of 300 starting at x 0 ends up spanning -150 to 150.
			var result = extrudedSolid.ExtrudeAsSolid(length, 0, 0, 1);
			result.Translate(-length * 0.5, 0, 0);
			result.Color = region.Color;
			result.ColorMethod = region.ColorMethod;
			return result;
		}

		private static List<Entity> ApplyTrimmXOperation(BlockKeyedCollection blocks, double length, double shiftOffset = 0)
		{
			var processedEntities = new List<Entity>();
			// The kept window is length wide and centered on shiftOffset. For example, length 400
			// and shift 20 keep x from -180 to 220.
			var xMax = length * 0.5;

			foreach (var entity in blocks[0].Entities.OfType<BlockReference>())
			{
				// Fasteners are never cut. They are kept only when their insertion X lies inside
				// the window.
				if (entity.LayerName == "FASTENER")
				{
					if (entity.InsertionPoint.X.InRange(-xMax + shiftOffset, xMax + shiftOffset))
					{
						processedEntities.Add((BlockReference)entity.Clone());
					}
				}
				else
				{
					var solids = new List<Solid>();
					solids.AddRange(entity.GetEntities(blocks).ByLayerName("GEOMETRY_SOLID") //
						.Select(x => x.Clone() as Solid));

					foreach (var solid in solids.ToList())
					{
						// Solids whose half-width already fits inside the shifted limit are not
						// cut and are added as they are; other solids are trimmed first.
						if (!(xMax + shiftOffset > solid.BoxSize.X * 0.5))
						{

							var yzXmax = Plane.YZ;
							yzXmax.Translate(xMax + shiftOffset, 0, 0);
							// Each retry moves the cutting plane a further i*0.01 inward from the
							// last position, so offsets accumulate (0, 0.01, 0.03, 0.06, 0.1); the
							// loop stops early on success or entitiesNotResultingFromIntersection.
							for (var i = 0; i < 5; i++)
							{
								yzXmax.Translate(-i * .01, 0, 0);
								var yzResult = solid.CutBy(yzXmax, true);
								if (yzResult == booleanFailureType.Succeed || yzResult == booleanFailureType.entitiesNotResultingFromIntersection)
								{
									break;
								}
							}

							// This mirrors the max-side retries at the minimum edge: the plane
							// moves toward +X, inward from -xMax + shiftOffset, by accumulating
							// steps.
							var zyXmin = Plane.ZY;
							zyXmin.Translate(-xMax + shiftOffset, 0, 0);
							for (var i = 0; i < 5; i++)
							{
								zyXmin.Translate(i * .01, 0, 0);
								var zyResult = solid.CutBy(zyXmin, true);
								if (zyResult == booleanFailureType.Succeed || zyResult == booleanFailureType.entitiesNotResultingFromIntersection)
								{
									break;
								}
							}

							processedEntities.Add(solid);
						}
						else
						{
							processedEntities.Add(solid);
						}
					}
				}
			}

			// Moving every kept entity back by the shift recenters the trimmed window on the
			// origin. A negative shift is left in place.
			if (shiftOffset > 0)
			{
				foreach (var entity in processedEntities)
				{
					entity.Translate(-shiftOffset, 0, 0);
				}
			}

			return processedEntities;
		}

		#endregion
	}
}
