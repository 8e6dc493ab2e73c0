/*
 * Extension helpers that link Eyeshot geometry and entities to the case designer's CaseComponent
 * data and CaseView orientations. Entities carry a CaseComponent in EntityData, and most accessors
 * here read one of its fields, giving an empty string, false, 0, null or Undefined when the entity
 * is null or holds other data. The By*, With* and lookup methods build on those accessors and on
 * Id to pick entities out of lists. The view helpers map between model space and each view's 2D
 * axes: Top/Bottom use X-Z, Left/Right use Y-Z and the rest use X-Y, and Bottom, Left and Back
 * negate one axis. Other helpers round points and vectors, build parent-snapping planes and lines,
 * clone entities together with their data, compute bounding boxes, and pick the likeliest parent
 * of a component.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using DynamicExpresso;
using MILAVEX.CaseDesigner.Models;


#nullable enable
namespace MILAVEX.CaseDesigner.Core.EyeShot
{
    /// <summary>
    ///     Static extension class for eyeshot entities
    /// </summary>
    public static partial class EyeShotModelingExtensions
    {
        /// <summary>
        ///     Create default layers object and return it
        /// </summary>
        public static void CreateDefaultLayers(this LayerKeyedCollection? layers)
        {
            // The layers come from the values of LayerNames, passed through Reduce with a test for
            // the name "Default" before a Layer is made from each one.
            layers ??= new LayerKeyedCollection();

            // clear previously created members
            layers.Clear();

            // Add all layers from enum
            layers.AddRange(LayerNames.GetValues().Reduce(x => x == "Default").Select(l => new Layer(l)));
        }


        /// <summary>
        /// Registers the "Dash" line type, whose pattern [2, -1] alternates a dash of length 2 with
        /// a gap of 1. ToLineEntity refers to this type by name, so it must be in the model's line
        /// types before parent-snapping lines are shown.
        /// </summary>
        public static void CreateDefaultLineTypes(this LineTypeKeyedCollection? lineTypes)
        {
            lineTypes ??= new LineTypeKeyedCollection();

            // add line type for parent snapping
            lineTypes.TryAdd(new LineType("Dash", [2, -1]));
        }


        /// <summary>
        ///     return the caseView that covers the visible part of the model when you are looking for the model in the direction
        ///     of x, y or z axis.
        /// </summary>
        public static CaseView GetTallestViewSide(this BoundingBox box, System.Drawing.Size viewportSize)
        {
            // Each ratio is the zoom that fits one face of the box into the viewport. xSide fits
            // the X-Y face, ySide the X-Z face and zSide the Y-Z face. The face with the smallest
            // ratio needs the most room. Example: viewport 1000x500 and box 100x200x400 give x =
            // min(10, 2.5) = 2.5, y = min(10, 1.25) = 1.25 and z = min(5, 1.25) = 1.25. z is not
            // strictly below 1.25, so Left is skipped, and y < x returns Top.
            var size = box.Size;
            var xSideRatio = Math.Min(viewportSize.Width / size.X, viewportSize.Height / size.Y);
            var ySideRatio = Math.Min(viewportSize.Width / size.X, viewportSize.Height / size.Z);
            var zSideRatio = Math.Min(viewportSize.Width / size.Y, viewportSize.Height / size.Z);

            // Left wins only on a strict minimum, so a tie with the X-Z face falls through to the
            // Top/Front choice.
            if (zSideRatio < Math.Min(xSideRatio, ySideRatio))
                return CaseView.Left;

            return ySideRatio < xSideRatio ? CaseView.Top : CaseView.Front;
        }


        /// <summary>
        ///     converts EyeShot type view to required CaseDesigner view.
        /// </summary>
        public static CaseView AsCaseView(viewType view)
        {
            // The pairs are not matched by name; for example viewType.Front yields CaseView.Bottom
            // and viewType.Left yields CaseView.Front. Any other viewType yields Undefined.
            return view switch
            {
                viewType.Top => CaseView.Top,
                viewType.Bottom => CaseView.Right,
                viewType.Front => CaseView.Bottom,
                viewType.Rear => CaseView.Left,
                viewType.Left => CaseView.Front,
                viewType.Right => CaseView.Back,
                _ => CaseView.Undefined
            };
        }

        /// <summary>
        ///     According to a given CaseView, gets the required quaternion to orient the camera and focusing the default object
        ///     plane.
        /// </summary>
        /// <param name="view">the case view</param>
        /// <returns></returns>
        public static Quaternion AsQuaternion(this CaseView view)
        {
            // Angles are in degrees about the named axes. Front and Back combine a 90° turn about
            // Z with ±90° about Y. Top, Undefined and any other view take the default 90° about Z.
            return view switch
            {
                CaseView.Bottom => new Quaternion(Vector3D.AxisZ, 270),
                CaseView.Left => new Quaternion(Vector3D.AxisZ, 180),
                CaseView.Right => new Quaternion(Vector3D.AxisZ, 0),
                CaseView.Front => new Quaternion(Vector3D.AxisZ, 90) * new Quaternion(Vector3D.AxisY, 90),
                CaseView.Back => new Quaternion(Vector3D.AxisZ, 90) * new Quaternion(Vector3D.AxisY, -90),
                _ => new Quaternion(Vector3D.AxisZ, 90)
            };
        }

        /// <summary>
        /// Brings the angle into [0, 360) by whole turns. Example: 725 becomes 365 and then 5, and
        /// -30 becomes 330.
        /// </summary>
        public static double NormalizeRotationAngle(double angle)
        {
            while (angle > 360)
                angle -= 360;

            while (angle < 0)
                angle += 360;

            // Exactly 360 survives both loops, and values within 0.001 of it such as 359.9995 are
            // also snapped to 0, so a full turn compares equal to no rotation.
            if (Math.Abs(angle - 360) < 0.001)
                angle = 0;
            return angle;
        }

        /// <summary>
        /// Matches ToVector3D(CaseView) for Bottom, Left, Right, Front and Back. It differs in the
        /// fallback: Top, Undefined and other views get -Y here, while ToVector3D gives -Z to
        /// everything past Front.
        /// </summary>
        public static Vector3D RotationVector3D(this CaseView view)
        {
            return view switch
            {
                CaseView.Bottom => Vector3D.AxisY,
                CaseView.Left => Vector3D.AxisMinusX,
                CaseView.Right => Vector3D.AxisX,
                CaseView.Front => Vector3D.AxisZ,
                CaseView.Back => Vector3D.AxisMinusZ,
                _ => Vector3D.AxisMinusY
            };
        }

        /// <summary>
        ///     rounds a given Point3D to 1-precision.
        /// </summary>
        public static Point3D Round(this Point3D input, int decimals = 1)
        {
            // Math.Round with no MidpointRounding uses round-half-to-even. A result of -0.0 is
            // kept here, unlike the Vector3D and Direction3D overloads.
            return new Point3D(Math.Round(input.X, decimals), Math.Round(input.Y, decimals), Math.Round(input.Z, decimals));
        }

        /// <summary>
        ///     Cloning a Point3D with transformation.
        /// </summary>
        public static Point3D? Clone(this Point3D? input, Transformation? transformation = null)
        {
            // A null point gives null back, whatever transformation is passed.
            if (input == null)
            {
                return null;
            }

            // A fresh point is built so that TransformBy changes the copy and never the caller's
            // point.
            var p = new Point3D(input.X, input.Y, input.Z);

            if (transformation != null)
            {
                p.TransformBy(transformation);
            }

            return p;
        }


        /// <summary>
        ///     Checks targeted plane against the plane on which that method is called either been coplanar or not.
        /// </summary>
        /// <param name="plane">the reference plane.</param>
        /// <param name="other">targeted plane.</param>
        /// <param name="margin">margin of error.</param>
        public static bool CoinsideWith(this Plane plane, Plane other, double margin)
        {
            // Only a Coplanar result within the given margin counts. Parallel but separate planes
            // and intersecting planes both give false.
            return Plane.Intersection(plane, other, margin, out _) == planeIntersectionType.Coplanar;
        }

        /// <summary>
        ///     Determines the given plane is parallel to the plane on which that method is called either been coplanar or not.
        /// </summary>
        /// <param name="plane">the reference plane.</param>
        /// <param name="other">targeted plane.</param>
        public static bool IsParallelTo(this Plane plane, Plane other)
        {
            // Any result other than Intersecting returns true, so coplanar planes count as
            // parallel as well as distinct parallel ones.
            return Plane.Intersection(plane, other, out _) != planeIntersectionType.Intersecting;
        }


        /// <summary>
        ///     Returns absolute values of x, y, z components. The rest of the vector components (if there be any remaining) has
        ///     remained same.
        /// </summary>
        public static Vector3D Abs(this Vector3D input)
        {
            return new Vector3D(Math.Abs(input.X), Math.Abs(input.Y), Math.Abs(input.Z));
        }


        /// <summary>
        ///     Returns positive zero values if x, y, z components are zero. The rest of the vector components (if there be any
        ///     remaining) has remained same.
        /// </summary>
        public static Vector3D PositiveZero(this Vector3D input)
        {
            // -0.0 == 0.0 is true in IEEE arithmetic, so each negative zero is replaced by a
            // positive zero. Example: (-0.0, 2, -0.0) becomes (0, 2, 0), which keeps string output
            // and sign-based checks consistent.
            return new Vector3D(input.X == 0.0 ? 0.0 : input.X, input.Y == 0.0 ? 0.0 : input.Y, input.Z == 0.0 ? 0.0 : input.Z);
        }

        /// <summary>
        ///     Returns positive directions for x, y, z components. The rest of the vector components (if there be any remaining)
        ///     has remained same.
        /// </summary>
        public static Vector3D NormalizePositive(this Vector3D input)
        {
            // This mutates the caller's vector (Normalize in place), which the callers rely on, and
            // then flips every negative component, so the result stays unit length.
            input.Normalize();

            // Example: (-3, 4, 0) normalizes to (-0.6, 0.8, 0) and is returned as (0.6, 0.8, 0).
            if (input.X < 0.0)
                input.X = -input.X;

            if (input.Y < 0.0)
                input.Y = -input.Y;

            if (input.Z < 0.0)
                input.Z = -input.Z;

            return input;
        }

        /// <summary>
        ///     Returns a vector composed with old vector's axis components that corresponds to given normal vector's non-zero axis
        ///     components
        ///     like multiplication overlapping. e.g V(3,2,0) x N(0,1,0) => V(0,2,0)
        /// </summary>
        public static Vector3D ToNormalBasedVector(this Vector3D input, Vector3D normal)
        {
            // The first product is a dot product giving a scalar, which then scales normal. For
            // the summary's example, (3,2,0)·(0,1,0) = 2 and 2·(0,1,0) = (0,2,0). With a non-axis
            // normal the result is the projection onto that normal, scaled by the normal's squared
            // length.
            return (input * normal) * normal;
        }

        /// <summary>
        ///     rounds a given Vector3D to 1-precision.
        /// </summary>
        public static Vector3D Round(this Vector3D input, int decimals = 1)
        {
            var result = new Vector3D(Math.Round(input.X, decimals), Math.Round(input.Y, decimals), Math.Round(input.Z, decimals));
            result.X = result.X == 0 ? 0 : result.X;
            result.Y = result.Y == 0 ? 0 : result.Y;
            result.Z = result.Z == 0 ? 0 : result.Z;
            return result;
        }

        /// <summary>
        ///     Changes value of given component for the original vector.
        /// </summary>
        public static Vector3D SetVector3DComponentValue(this Vector3D input, Vector3D component, double value)
        {
            var comp = (Vector3D)component.Clone();
            comp.Normalize();
            // The result is input + value·component − (component·input)·component, which replaces
            // the old coordinate along component with value. Example: input (3,2,5), component
            // (0,1,0) and value 7 give (3,9,5) − (0,2,0) = (3,7,5). The component is used as
            // passed in both terms, so the new coordinate equals value only for a unit-length
            // component. With (0,2,0) the same input gives (3,16,5) − (0,8,0) = (3,8,5).
            var comp1 = component * value + input;
            var comp2 = component * input * component;
            return comp1 - comp2;
        }

        /// <summary>
        ///     Changes value of given component for the original Point.
        /// </summary>
        public static Point3D SetPoint3DComponentValue(this Point3D input, Vector3D component, double value)
        {
            // The point is treated as a position vector, edited with the vector overload, and
            // turned back into a point. The same unit-length rule for component applies.
            return input.AsVector.SetVector3DComponentValue(component, value).AsPoint;
        }


        /// <summary>
        ///     Determines given vector's all component directions are negative or not.
        /// </summary>
        public static bool IsNegative(this Vector3D input)
        {
            // Normalize runs on the vector that was passed in. The test is true only when the
            // normalized vector equals one of the three negative axes, so (-2,0,0) qualifies but
            // (-1,-1,0) does not.
            input.Normalize();

            return input.Equals(Vector3D.AxisMinusX) || input.Equals(Vector3D.AxisMinusY) || input.Equals(Vector3D.AxisMinusZ);
        }

        public static Direction3D Round(this Direction3D input, int decimals = 1)
        {
            // Same rounding as the Vector3D overload, including the swap of -0.0 for 0 on the
            // following lines.
            var result = new Direction3D(Math.Round(input.X, decimals), Math.Round(input.Y, decimals), Math.Round(input.Z, decimals));
            result.X = result.X == 0 ? 0 : result.X;
            result.Y = result.Y == 0 ? 0 : result.Y;
            result.Z = result.Z == 0 ? 0 : result.Z;
            return result;
        }


        /// <summary>
        ///     rounds a given Point2D to 1-precision.
        /// </summary>
        public static Point2D Round(this Point2D input, int decimals = 1)
        {
            // Rounds X and Y with the to-even midpoint rule. A negative zero is not cleared here.
            return new Point2D(Math.Round(input.X, decimals), Math.Round(input.Y, decimals));
        }

        /// <summary>
        ///     rounds a given Size3D to 1-precision.
        /// </summary>
        public static Size3D Round(this Size3D input, int decimals = 1)
        {
            // Component-wise rounding only. Size3D values are not otherwise checked, so negative
            // extents stay negative.
            return new Size3D(Math.Round(input.X, decimals), Math.Round(input.Y, decimals), Math.Round(input.Z, decimals));
        }


        /// <summary>
        /// Top and Bottom share the ZX plane, Left and Right share YZ, and all other views
        /// use XY; ToAxis, Vectors and RectangleBoundingBox follow the same grouping.
        /// </summary>
        public static Plane AsPlane(this CaseView caseView)
        {
            return caseView is CaseView.Top or CaseView.Bottom
                ? Plane.ZX
                : caseView is CaseView.Left or CaseView.Right
                    ? Plane.YZ
                    : Plane.XY;
        }

        public static CaseView OppositeView(this CaseView caseView)
        {
            // Undefined, ThreeD and any other value have no opposite and map to Undefined.
            return caseView switch
            {
                CaseView.Top => CaseView.Bottom,
                CaseView.Bottom => CaseView.Top,
                CaseView.Left => CaseView.Right,
                CaseView.Right => CaseView.Left,
                CaseView.Front => CaseView.Back,
                CaseView.Back => CaseView.Front,
                _ => CaseView.Undefined
            };
        }

        public static CaseComponent? CaseComponent(this Entity? entity)
        {
            // Returns null both for a null entity and for an entity whose EntityData is not a
            // CaseComponent.
            return entity?.EntityData as CaseComponent;
        }


        public static string Name(this Entity? entity)
        {
            try
            {
                // A null entity gives an empty name. A component gives its UniqueReference, and
                // any other data gives its ToString result, which is null when EntityData itself
                // is null.
                if (entity == null)
                    return "";

                return entity.EntityData is CaseComponent c ? c.UniqueReference : entity.EntityData?.ToString()!;
            }
            catch (Exception e)
            {
                // Any exception is written to the console and then rethrown unchanged to the
                // caller.
                Console.WriteLine(e);
                throw;
            }
        }

        public static bool Movable(this Entity? entity)
        {
            // The property pattern is false for a null entity, for non-component data and for a
            // component whose Movable flag is false.
            return entity?.EntityData is CaseComponent { Movable: true };
        }

        public static bool Deletable(this Entity? entity)
        {
            return entity?.EntityData is CaseComponent { Deletable: true };
        }


        public static string? Code(this Entity? entity)
        {
            return entity?.EntityData is CaseComponent component ? component.Code : null;
        }

        public static string? ComponentId(this Entity? entity)
        {
            return entity?.EntityData is CaseComponent component ? component.ComponentId : null;
        }


        public static ComponentCategory Category(this Entity? entity)
        {
            // Without a component the result is the enum value 0, whatever name ComponentCategory
            // gives that value.
            return entity?.EntityData is CaseComponent component ? component.CategoryType : 0;
        }

        public static double RotationAngle(this Entity? entity)
        {
            // The stored rotation is passed through NormalizeRotationAngle, so 450 comes back as
            // 90 and -90 as 270.
            return entity?.EntityData is CaseComponent component ? NormalizeRotationAngle(component.Rotation) : 0;
        }


        public static VectorRotation DefaultVectorRotation(this Entity? entity, double? rotationAngle = null)
        {
            // Falls back to VectorRotation.Default() when the entity is null, holds no component,
            // or the component's DefaultVectorRotation returns null.
            var vectorRotation = entity != null ? (entity.EntityData as CaseComponent)?.DefaultVectorRotation() ?? VectorRotation.Default() : VectorRotation.Default();

            // The override applies only when an angle is passed and the default angle is exactly
            // 90. Example: a default of 90 with rotationAngle 45 returns a copy whose Angle is 45,
            // while a default of 0 ignores the argument. The with-expression builds a new value,
            // so the default instance is not altered.
            if (rotationAngle.HasValue && vectorRotation.Angle == 90d)
            {
                var v = vectorRotation;
                v = v with { Angle = rotationAngle.Value };
                return v;
            }

            return vectorRotation;
        }


        public static List<CaseView> RelatedViewOrientations(this Entity? entity)
        {
            // Entities without a component get a new empty list, so adding to it has no effect on
            // any entity.
            return entity?.EntityData is CaseComponent component ? component.RelatedViewOrientations : [];
        }


        /// <summary>
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="originalVector">given (original) vector</param>
        /// <returns>transformed vector according to the entity position</returns>
        public static Vector3D? Direction(this Entity? entity, Vector3D? originalVector = null)
        {
            // originalVector is cloned so the caller's vector is not transformed, and +Y is used
            // when none is given. Only BlockReference entities have a transformation to apply; for
            // any other entity the result is null.
            var result = (Vector3D?)originalVector?.Clone() ?? Vector3D.AxisY;
            if (entity is not BlockReference _)
                return null;

            result.TransformBy((entity as BlockReference)!.Transformation);
            // The result is rounded to one decimal with negative zeros cleared. Example: +Y under
            // a 90° turn about Z becomes (-1, 0, 0) instead of carrying tiny floating-point
            // leftovers.
            return result.Round();
        }


        public static ComponentSubCategory SubCategory(this Entity? entity)
        {
            return entity?.EntityData is CaseComponent component ? component.SubCategoryType : 0;
        }

        public static bool IsAngleExtrusion(this ComponentSubCategory subCategory)
        {
            return subCategory is ComponentSubCategory.AngleExtrusions or ComponentSubCategory.AngleJoiningProfile;
        }


        public static bool IsEdgeExtrusion(this ComponentSubCategory subCategory)
        {
            return subCategory is ComponentSubCategory.EdgeExtrusion or ComponentSubCategory.EdgeJoiningProfile;
        }

        /// <summary>
        ///     returns CasieView relation of a given entity.
        /// </summary>
        public static CaseView ViewOrientation(this Entity? entity)
        {
            // Undefined here sends the view-based helpers below into their default branches.
            return entity?.EntityData is CaseComponent component ? component.CaseView : CaseView.Undefined;
        }

        /// <summary>
        ///     returns EntityIds of entity's parent.
        /// </summary>
        public static string ParentReference(this Entity? entity)
        {
            // A null ParentReference becomes an empty string. ByParent compares the raw property
            // instead, so the two can disagree on null.
            return entity?.EntityData is CaseComponent component ? (component.ParentReference ?? string.Empty) : string.Empty;
        }

        public static ToolShape? GetToolShape(this Entity? entity)
        {
            // A custom tool shape takes precedence over the standard one. The component is read
            // through CaseComponent() again after the pattern has already matched it.
            return entity?.EntityData is CaseComponent { HasToolShape: true }
                ? entity.CaseComponent()!.CustomToolShape ?? entity.CaseComponent()!.ToolShape
                : null;
        }

        public static bool HasToolshape(this Entity? entity)
        {
            return entity?.EntityData is CaseComponent { HasToolShape: true };
        }

        public static bool HasParentSnapping(this Entity? entity)
        {
            return entity?.EntityData is CaseComponent { HasParentSnapping: true };
        }

        public static bool HasAnchors(this Entity? entity)
        {
            // True when the Anchors object exists. Its contents are not inspected.
            return entity?.EntityData is CaseComponent { Anchors: not null };
        }


        public static SnappingPlane? ParentSnappingPlane(this BlockReference? entity)
        {
            // Only components with HasParentSnapping set produce a plane. Any other entity gives
            // null.
            if (entity?.EntityData is not CaseComponent { HasParentSnapping: true } component)
                return null;

            // The custom definition takes precedence over the default one.
            var parentSnapping = component.CustomParentSnapping ?? component.ParentSnapping;

            // Axis values other than X, Y and Z fall back to Y, the same default as the snapping
            // line in ToLineEntity.
            var axisVector = parentSnapping.Axis switch
            {
                Axis.Y => Vector3D.AxisY,
                Axis.X => Vector3D.AxisX,
                Axis.Z => Vector3D.AxisZ,
                _ => Vector3D.AxisY
            };


            // The snapping offset lies along the chosen axis. Example: Axis.X with Value 20 gives
            // the point (20, 0, 0).
            var insertionPoint = (axisVector * parentSnapping.Value).AsPoint;

            // The plane is built from the axis vector alone and then moved to the offset. The
            // order matters: it is translated in block space first and only then carried into the
            // model by the block's transformation.
            var plane = new Plane(axisVector);

            plane.Translate(insertionPoint.AsVector);
            plane.TransformBy(entity.Transformation);

            // The plane is tagged with the entity's Id so the snap can be traced back to the block
            // that produced it.
            return new SnappingPlane(plane, entity.Id(), SnapType.ParentSnapping);
        }

        public static Line? ToLineEntity(this ParentSnapping? parentSnapline)
        {
            // A null definition gives no line.
            if (parentSnapline == null)
                return null;

            // The line starts as a 300-unit segment along X through the origin, and each case
            // below fixes one coordinate at the snapping value.
            var p1 = new Point3D(-150, 0, 0);
            var p2 = new Point3D(150, 0, 0);


            switch (parentSnapline.Axis)
            {
                case Axis.X:
                    // For Axis.X both ends sit at x = Value and the segment is rebuilt along Y
                    // from -150 to 150. Example: Value 20 gives (20,-150,0) to (20,150,0).
                    p1.X = parentSnapline.Value;
                    p2.X = parentSnapline.Value;
                    p1.Y = -150;
                    p2.Y = 150;
                    break;

                case Axis.Y:
                    // For Axis.Y and Axis.Z the segment stays along X and is moved to y = Value or
                    // z = Value. Other axis values leave it on the X axis at the origin.
                    p1.Y = parentSnapline.Value;
                    p2.Y = parentSnapline.Value;
                    break;

                case Axis.Z:
                    p1.Z = parentSnapline.Value;
                    p2.Z = parentSnapline.Value;
                    break;
            }

            // The line goes on the PARENT_SNAPPING layer with the "Dash" type from
            // CreateDefaultLineTypes. Its color, weight and line-type methods are all set to
            // byLayer.
            var line = new Line(p1, p2)
            {
                Color = System.Drawing.Color.Red,
                ColorMethod = colorMethodType.byLayer,
                LineWeight = 5,
                LineWeightMethod = colorMethodType.byLayer,
                LineTypeName = "Dash",
                LineTypeMethod = colorMethodType.byLayer,
                LayerName = "PARENT_SNAPPING",
                LineTypeScale = 2
            };

            return line;
        }


        /// <summary>
        ///     Returns DisplayGroup of a given entity.
        /// </summary>
        public static string DisplayGroup(this Entity? entity)
        {
            // A missing display group is returned as an empty string, never as null.
            return entity?.EntityData is CaseComponent component ? component.DisplayGroup ?? string.Empty : string.Empty;
        }


        /// <summary>
        ///     Returns Anchors of a given entity.
        /// </summary>
        public static Anchors? Anchors(this Entity? entity)
        {
            // Null when the entity is null or holds no component, otherwise whatever the component
            // stores, which may itself be null.
            return entity?.EntityData is not CaseComponent component ? null : component.Anchors;
        }


        /// <summary>
        ///     Returns Tag of a given entity.
        /// </summary>
        public static string Tag(this Entity? entity)
        {
            return entity?.EntityData is CaseComponent component ? component.Tag : string.Empty;
        }

        public static bool AutoSizeAndPosition(this Entity? entity)
        {
            // Entities without a component never report auto sizing.
            if (entity?.EntityData is CaseComponent component)
                return component.AutoSizeAndPosition;

            return false;
        }


        public static Transformation InvertedTransformation(this Transformation transformation)
        {
            // The clone is inverted so that the caller's transformation keeps its original
            // direction.
            var result = (Transformation)transformation.Clone();
            result.Invert();
            return result;
        }


        public static IEnumerable<Entity> ByParents(this IEnumerable<Entity>? input, List<string> parentIds)
        {
            // The input is copied to a list first. A null input makes ToList throw.
            var result = input!.ToList();

            // An entity is kept when its ParentReference() equals any id in parentIds. Entities
            // without a component have an empty reference, so they match only an empty id. The
            // Where runs lazily over the copied list.
            return result is not null && !result.IsNullOrEmpty()
                ? result.Where(x => parentIds.Any(s => x.ParentReference() == s))
                : Array.Empty<Entity>();
        }


        public static Vector3D ToVector3D(this Vector2D input, CaseView viewOrientation)
        {
            // Maps view-plane coordinates into model space along the same axes that ToPoint2D
            // uses. Example: (4, 6) in Left becomes (0, -4, 6) and in Back becomes (4, -6, 0).
            // Undefined and ThreeD give a zero vector.
            Vector3D result = viewOrientation switch
            {
                CaseView.Top => new Vector3D(input.X, 0, input.Y),
                CaseView.Bottom => new Vector3D(-input.X, 0, input.Y), // converted as Right-Handed
                CaseView.Left => new Vector3D(0, -input.X, input.Y), // from old to new
                CaseView.Right => new Vector3D(0, input.X, input.Y), // converted as Right-Handed
                CaseView.Front => new Vector3D(input.X, input.Y, 0),
                CaseView.Back => new Vector3D(input.X, -input.Y, 0), // from old to new 
                _ => new Vector3D()
            };

            return result;
        }

        public static Vector3D ToVector3D(this Direction3D input)
        {
            return new Vector3D(input.X, input.Y, input.Z);
        }


        /// <summary>
        /// Projects a 3D point onto a view's 2D axes. Bottom, Left and Back negate one axis;
        /// for example (5, 3, 7) in Left becomes (-3, 7).
        /// </summary>
        public static Point2D ToPoint2D(this Point3D input, CaseView viewOrientation)
        {
            // A null point gives the 2D origin, not null.
            if (input is null)
            {
                return new Point2D();
            }

            // Rounding to one decimal first means that tiny residues such as -0.04 become 0. The
            // reassignment changes only the local variable, never the caller's point.
            input = input.Round();

            // The "== 0 ? 0" guards stop negation from turning 0 into -0.0. Undefined, ThreeD and
            // other values project onto X-Y like Front.
            Point2D result = viewOrientation switch
            {
                CaseView.Top => new Point2D(input.X, input.Z),
                CaseView.Bottom => new Point2D(input.X == 0 ? 0 : -input.X, input.Z),
                CaseView.Left => new Point2D(input.Y == 0 ? 0 : -input.Y, input.Z), //changes with Z => -Y for new look
                CaseView.Right => new Point2D(input.Y, input.Z),
                CaseView.Front => new Point2D(input.X, input.Y),
                CaseView.Back => new Point2D(input.X, input.Y == 0 ? 0 : -input.Y), // changes with Y => -Y
                _ => new Point2D(input.X, input.Y)
            };

            return result;
        }

        /// <summary>
        /// This is not the inverse of ToPoint2D: no sign is restored here, so for Bottom, Left
        /// and Back a round trip does not return the original point.
        /// </summary>
        public static Point3D ToPoint3D(this Point2D input, CaseView viewOrientation)
        {
            // Every view places the 2D X,Y pair on its two plane axes and sets the third
            // coordinate to 0. Front, Back, ThreeD and Undefined all land on X-Y.
            return viewOrientation switch
            {
                CaseView.Undefined => new Point3D(input.X, input.Y),
                CaseView.Top => new Point3D(input.X, 0, input.Y),
                CaseView.Bottom => new Point3D(input.X, 0, input.Y),
                CaseView.Left => new Point3D(0, input.X, input.Y),
                CaseView.Right => new Point3D(0, input.X, input.Y),
                CaseView.Front => new Point3D(input.X, input.Y),
                CaseView.Back => new Point3D(input.X, input.Y),
                CaseView.ThreeD => new Point3D(input.X, input.Y),
                _ => new Point3D(input.X, input.Y)
            };
        }

        /// <summary>
        /// Swaps or flips axes per view; only Left and Back keep a right-handed result, while
        /// Top swaps Y and Z.
        /// </summary>
        public static Point3D ToPoint3D(this Point3D input, CaseView viewOrientation)
        {
            // Example: (1, 2, 3) becomes (1, -2, -3) for Back, (-1, -2, 3) for Left and (1, 3, 2)
            // for Top. Undefined and ThreeD return the same instance that was passed in.
            return viewOrientation switch
            {
                CaseView.Top => new Point3D(input.X, input.Z, input.Y),
                CaseView.Bottom => new Point3D(-input.X, input.Y, input.Z),
                CaseView.Left => new Point3D(-input.X, -input.Y, input.Z), //converted as right-handed
                CaseView.Right => new Point3D(input.X, input.Y, input.Z),
                CaseView.Front => new Point3D(input.X, input.Y, input.Z),
                CaseView.Back => new Point3D(input.X, -input.Y, -input.Z), //converted as right-handed
                _ => input
            };
        }


        public static Point3D MaxDepth(this Entity input, CaseView viewOrientation)
        {
            // Takes the box face lying furthest along the view's ToVector3D direction: -Y for Top
            // gives BoxMin.Y and +Z for Front gives BoxMax.Z. Only that coordinate is set and the
            // other two stay 0.
            return viewOrientation switch
            {
                CaseView.Top => new Point3D(0, input.BoxMin.Y, 0),
                CaseView.Bottom => new Point3D(0, input.BoxMax.Y, 0),
                CaseView.Left => new Point3D(input.BoxMin.X, 0, 0),
                CaseView.Right => new Point3D(input.BoxMax.X, 0, 0),
                CaseView.Front => new Point3D(0, 0, input.BoxMax.Z),
                CaseView.Back => new Point3D(0, 0, input.BoxMin.Z),
                _ => new Point3D(0, 0, 0)
            };
        }


        public static Vector3D ToVector3D(this CaseView view)
        {
            // Top and Bottom look along -Y and +Y, Left and Right along -X and +X, and Front along
            // +Z. Back, Undefined and ThreeD all get -Z. MaxDepth and MaxParentValue rely on this
            // mapping.
            return view switch
            {
                CaseView.Top => Vector3D.AxisMinusY,
                CaseView.Bottom => Vector3D.AxisY,
                CaseView.Left => Vector3D.AxisMinusX,
                CaseView.Right => Vector3D.AxisX,
                CaseView.Front => Vector3D.AxisZ,
                _ => Vector3D.AxisMinusZ
            };
        }


        public static Point3D ToRelativeInsertionPointOnParent(this Point3D input, Transformation parentTransformation)
        {
            // The point is cloned and moved by the inverse of the parent's transformation, which
            // expresses a model-space point in the parent's own coordinates.
            var result = (Point3D)input.Clone();
            result.TransformBy(parentTransformation.InvertedTransformation());
            return result;
        }


        public static Point3D Floor(this Point3D input)
        {
            // Unlike Round, this changes the passed point in place and returns the same instance.
            input.X = input.X.Floor();
            input.Y = input.Y.Floor();
            input.Z = input.Z.Floor();
            return input;
        }


        public static Point3D Ceiling(this Point3D input)
        {
            // Changes the passed point in place, the same way Floor does.
            input.X = input.X.Ceiling();
            input.Y = input.Y.Ceiling();
            input.Z = input.Z.Ceiling();
            return input;
        }


        public static T? GetAdditionalPropValue<T>(this Entity? entity, string? name)
        {
            // A null name returns default(T), for example 0 for int or null for a reference type.
            if (name == null)
                return default;


            // The entity and its CaseComponent are dereferenced with the null-forgiving operator,
            // so the entity must be non-null and carry component data.
            if (entity!.CaseComponent()!.AdditionalProperties.IsNotUsable())
                return default;

            // The first property whose name matches ignoring case is used. Later duplicates are
            // not reached.
            Prop? prop = entity.CaseComponent()!.AdditionalProperties!
                .FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

            if (prop?.Value is null)
                return default;

            // Example: a stored "12" read as int gives 12. Convert.ChangeType throws for values
            // that cannot be converted and for Nullable<T> targets such as int?, so callers pass
            // the underlying type.
            return (T?)Convert.ChangeType(prop.Value, typeof(T));
        }


        /// <summary>
        /// Bottom multiplies by 1 and so leaves the value as is; only Left flips the sign.
        /// </summary>
        public static double AxisOrientation(this double input, CaseView view)
        {
            switch (view)
            {
                case CaseView.Bottom:
                    return input * 1;
                case CaseView.Left:
                    return input * -1;

                default:
                    return input;
            }
        }


        public static int GetPlaneQuadrant(Point2D input)
        {
            // Points on either axis, including the origin, fall through every test and return 0.
            // Example: (-1, 2) gives 2 and (3, 0) gives 0.
            if (input.X > 0 && input.Y > 0)
            {
                return 1;
            }

            if (input.X < 0 && input.Y > 0)
            {
                return 2;
            }

            if (input.X < 0 && input.Y < 0)
            {
                return 3;
            }

            if (input.X > 0 && input.Y < 0)
            {
                return 4;
            }

            return 0;
        }


        public static Point3D Center(this Entity? entity, bool round = true)
        {
            // The box midpoint is rounded to one decimal unless round is false. A null entity
            // gives Point3D.Origin.
            return entity == null
                ? Point3D.Origin
                : round
                    ? ((entity.BoxMax + entity.BoxMin) / 2).Round()
                    : (entity.BoxMax + entity.BoxMin) / 2;
        }


        public static Point3D Center(this BlockReference? entity)
        {
            // Arguments typed as BlockReference bind here and are always rounded. There is no flag
            // to turn rounding off.
            return entity == null
                ? Point3D.Origin
                : ((entity.BoxMax + entity.BoxMin) / 2).Round();
        }

        public static Point3D InsertionPoint(this Entity? input)
        {
            // The insertion point is rounded to one decimal. Non-block entities give the origin.
            return input is BlockReference baseEntity ? baseEntity.InsertionPoint.Round() : new Point3D();
        }

        public static Point2D InsertionPoint2D(this Entity? input)
        {
            // The insertion point is projected through ToPoint2D using the entity's own view. A
            // non-block entity returns a new Point3D, which is the origin used as a Point2D.
            return input is BlockReference baseEntity ? baseEntity.InsertionPoint.ToPoint2D(input.ViewOrientation()) : new Point3D();
        }


        public static EntityList GetOverlappingEntities(this Entity? input, EntityList? sourceList, params ComponentCategory[] allowedParentTypes)
        {
            var result = new EntityList();

            // Candidates whose Name() equals the input's name are skipped, which covers the input
            // itself, as are hidden entities. Overlap is tested on the axis-aligned boxes only.
            foreach (var e in sourceList!.Where(x => x.Name() != input!.Name() && x.Visible))
            {
                if (Utility.DoOverlap(input!.BoxMin, input.BoxMax, e.BoxMin, e.BoxMax))
                {
                    result.Add(e);
                }
            }

            // With categories given, the result is passed to Reduce together with a test that
            // matches entities whose category is none of them.
            if (allowedParentTypes.IsUsable())
                result.Reduce(x => allowedParentTypes.All(s => x.Category() != s));

            return result;
        }


        public static Point2D Center2D(this Entity? entity)
        {
            // Uses the rounded box center and the entity's own view. A null entity throws here.
            return entity!.Center().ToPoint2D(entity.ViewOrientation());
        }


        public static IEnumerable<Entity> GetEditableEntitiesByView(this IReadOnlyList<Entity>? input, CaseView caseView)
        {
            // The Where runs lazily, so it reflects the list as it is when the result is
            // enumerated.
            if (!input.IsNullOrEmpty())
                return input.Where(x => x.CaseComponent()?.Editable == true && x.CaseComponent()?.CaseView == caseView);
            return [];
        }


        public static List<string> Ids(this IEnumerable<Entity>? entities)
        {
            // An array is used as is and any other sequence is copied once, so the input is
            // enumerated only one time.
            var input = entities as Entity[] ?? entities!.ToArray();

            // Only entities with component data contribute, so Id() gives their UniqueReference.
            return input.IsNullOrEmpty() ? [] : input.Where(x => x is { EntityData: CaseComponent _ }).Select(x => x.Id()).ToList();
        }


        /// <summary>
        ///     only clones EntityData objects. However, clone, is still deep-clone
        /// </summary>
        public static IList<Entity> CloneWithEntityData(this IEnumerable<Entity>? input)
        {
            // Each entity is cloned with the single-entity overload, so none of the copies shares
            // EntityData with its source.
            return input.IsNotUsable() ? new List<Entity>() : new List<Entity>(input.Select(e => e.CloneWithEntityData()));
        }

        /// <summary>
        ///     Clone of the entity with its EntityData cloned too: a component keeps its UniqueReference,
        ///     other cloneable data is cloned and anything else is shared.
        /// </summary>
        public static T CloneWithEntityData<T>(this T entity) where T : Entity
        {
            var clone = (T)entity.Clone();
            // The CaseComponent case comes first, so a component that is also ICloneable is still
            // copied through CloneWithReference with its UniqueReference. Data that is neither
            // kind is shared between the original and the clone.
            clone.EntityData = entity.EntityData switch
            {
                CaseComponent component => component.CloneWithReference(component.UniqueReference),
                ICloneable cloneable => cloneable.Clone(),
                var data => data
            };
            return clone;
        }

        /// <summary>
        /// Without an explicit type argument only the overload above can be inferred, so the inner
        /// call binds there with T = Entity. The cast then throws InvalidCastException when the
        /// entity is not a T.
        /// </summary>
        public static T CloneWithEntityData<T>(this Entity entity) where T : Entity => (T)entity.CloneWithEntityData();

        public static BlockKeyedCollection CloneWithEntityData(this IEnumerable<Block>? input)
        {
            // Every block is cloned with the single-block overload, so its entities copy EntityData.
            return input.IsNotUsable() ? new BlockKeyedCollection() : new BlockKeyedCollection(input.Select(b => b.CloneWithEntityData()));
        }


        public static Block CloneWithEntityData(this Block block)
        {
            // The block is cloned, and then its entity list is emptied and refilled with
            // EntityData-aware copies of the source block's entities.
            var b = block?.Clone() as Block;
            b?.Entities.Clear();
            b?.Entities.AddRange(((IEnumerable<Entity>)block!.Entities).CloneWithEntityData());
            return b!;
        }


        public static IEnumerable<Entity> GetUserAddedEntitiesByView(this IReadOnlyList<Entity>? input, CaseView caseView)
        {
            // Entities without component data are left out.
            return !input.IsNullOrEmpty() ? input.Where(x => x.CaseComponent()?.IsTemplateComponent == false && x.CaseComponent()?.CaseView == caseView) : [];
        }


        public static IEnumerable<Entity> WithToolShape(this IEnumerable<Entity>? input)
        {
            // The input is copied to a list, so a null input throws. Entities without a component
            // are left out.
            var result = input!.ToList();
            return !result.IsNullOrEmpty() ? result!.Where(x => x.CaseComponent() is not null && x.CaseComponent()!.HasToolShape) : [];
        }


        public static IEnumerable<Entity> WithDrillings(this IEnumerable<Entity>? input)
        {
            // Same pattern as WithToolShape, keyed on HasDrillings.
            var result = input!.ToList();
            return !result.IsNullOrEmpty() ? result!.Where(x => x.CaseComponent() is not null && x.CaseComponent()!.HasDrillings) : [];
        }


        public static BlockReference? BlockReference(this IReadOnlyList<Entity>? input, string? reference)
        {
            // Every entity checked before a match must carry a component, because it is
            // dereferenced with the null-forgiving operator. A match that is not a BlockReference
            // comes back as null from the as-cast.
            return reference.IsNotUsable() ? null : input?.FirstOrDefault(x => x.CaseComponent()!.UniqueReference == reference) as BlockReference;
        }


        public static Entity? ByName(this IReadOnlyList<Entity>? input, string entityName)
        {
            // SingleOrDefault throws InvalidOperationException when two entities share the same
            // Id, so ids are expected to be unique within the list.
            return !input.IsNullOrEmpty() ? input!.SingleOrDefault(x => x.Id() == entityName) : null;
        }


        public static IEnumerable<Entity> SortedByCaseView(this IEnumerable<Entity> sourceCollection, CaseView caseView)
        {
            // An empty input is returned as the empty copy.
            var collection = sourceCollection.ToList();
            if (collection.IsNullOrEmpty()) return collection;

            // Entities of the view must all be BlockReference, since Cast throws on any other
            // type. Each entity also needs component data.
            var blockReferences = collection.Where(x => x.CaseComponent()!.CaseView == caseView).Cast<BlockReference>().ToList();
            if (blockReferences.IsNullOrEmpty()) return blockReferences;

            // Sorting follows each view's depth axis. Example: Top puts higher InsertionPoint.Y
            // first and Front puts lower Z first. Undefined and ThreeD return the whole unfiltered
            // collection unsorted.
            return caseView switch
            {
                CaseView.Top => blockReferences.OrderByDescending(y => y.InsertionPoint.Y),
                CaseView.Bottom => blockReferences.OrderBy(y => y.InsertionPoint.Y),
                CaseView.Left => blockReferences.OrderByDescending(y => y.InsertionPoint.X),
                CaseView.Right => blockReferences.OrderBy(y => y.InsertionPoint.X),
                CaseView.Front => blockReferences.OrderBy(y => y.InsertionPoint.Z),
                CaseView.Back => blockReferences.OrderByDescending(y => y.InsertionPoint.Z),
                _ => collection
            };
        }


        public static List<Axis> ToAxis(this CaseView caseView)
        {
            // The two axes per view follow the same grouping as AsPlane and Vectors.
            return caseView switch
            {
                CaseView.Top or CaseView.Bottom => [Axis.X, Axis.Z],
                CaseView.Left or CaseView.Right => [Axis.Y, Axis.Z],
                _ => [Axis.X, Axis.Y]
            };
        }

        public static List<Vector3D> Vectors(this CaseView caseView)
        {
            return caseView switch
            {
                CaseView.Top or CaseView.Bottom => [Vector3D.AxisX, Vector3D.AxisZ],
                CaseView.Left or CaseView.Right => [Vector3D.AxisY, Vector3D.AxisZ],
                _ => [Vector3D.AxisX, Vector3D.AxisY]
            };
        }

        public static Orientation GetOrientation(this MirrorType mirrorType)
        {
            // Any value other than Horizontal, including an undefined one, maps to Vertical.
            return mirrorType == MirrorType.Horizontal
                ? Orientation.Horizontal
                : Orientation.Vertical;
        }

        public static MirrorType Swap(this MirrorType mirrorType)
        {
            // Any value other than Horizontal becomes Horizontal.
            return mirrorType == MirrorType.Horizontal
                ? MirrorType.Vertical
                : MirrorType.Horizontal;
        }

        public static string Id(this Entity? input)
        {
            try
            {
                // A block gives its component's UniqueReference, which is null when it has no
                // component. Other entities give that reference when they hold a component,
                // otherwise EntityData as a string, else an empty string. A null input gives an
                // empty string.
                return input is not BlockReference _
                    ? input?.EntityData is not CaseComponent _ ? input?.EntityData as string ?? "" : (input.EntityData as CaseComponent)!.UniqueReference
                    : (input.EntityData as CaseComponent)?.UniqueReference!;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        public static string OriginalId(this string id)
        {
            // Keeps the text before the first "|". Example: "abc|2" gives "abc", and an id without
            // "|" is returned whole.
            return id.Split("|").FirstOrDefault()!;
        }

        public static BlockReference? GetEntityById(this IReadOnlyList<Entity>? list, string? name)
        {
            // Matches by Name() instead of Id(), and only among BlockReference entities, so the
            // cast cannot fail.
            return list.IsNotUsable() || name.IsNotUsable()
                ? null
                : (BlockReference?)list?.FirstOrDefault(x => x is BlockReference && x.Name() == name);
        }


        public static bool Editable(this Entity? entity)
        {
            return entity?.EntityData is CaseComponent { Editable: true };
        }

        public static bool Rotated(this Entity? entity)
        {
            return entity?.EntityData is CaseComponent { Rotated: true };
        }

        public static bool IsTemplateComponent(this Entity? entity)
        {
            return entity?.EntityData is CaseComponent { IsTemplateComponent: true };
        }

        public static IEnumerable<Entity> UserAddedEntities(this IReadOnlyList<Entity>? input)
        {
            // Entities without a component are excluded, because null == false is false.
            return !input.IsNullOrEmpty() ? input.Where(x => x.CaseComponent()?.IsTemplateComponent == false) : [];
        }


        public static RectangleBoundingBox RectangleBoundingBox(this BoundingBox input, CaseView viewOrientation)
        {
            var min = new Point2D();
            var max = new Point2D();

            // The box is only projected: unlike Bounding2D(Entity, CaseView), no axis is negated
            // for Bottom, Left or Back.
            switch (viewOrientation)
            {
                case CaseView.Top:
                case CaseView.Bottom:

                    min.X = input.BoxMin.X;
                    max.X = input.BoxMax.X;

                    min.Y = input.BoxMin.Z;
                    max.Y = input.BoxMax.Z;

                    break;

                case CaseView.Left:
                case CaseView.Right:

                    min.X = input.BoxMin.Y;
                    max.X = input.BoxMax.Y;

                    min.Y = input.BoxMin.Z;
                    max.Y = input.BoxMax.Z;

                    break;

                default:

                    min.X = input.BoxMin.X;
                    max.X = input.BoxMax.X;

                    min.Y = input.BoxMin.Y;
                    max.Y = input.BoxMax.Y;

                    break;
            }


            return new RectangleBoundingBox(min, max);
        }


        public static RectangleBoundingBox Bounding2D(this Entity? entity)
        {
            // An entity without a view, including a null entity, gets an empty rectangle.
            // Otherwise the overload with an explicit view is called.
            return entity.ViewOrientation() == CaseView.Undefined
                ? new RectangleBoundingBox()
                : entity!.Bounding2D(entity!.ViewOrientation());
        }


        /// <summary>
        ///     for tall components, we need to calculate it's plane using points.
        /// </summary>
        public static RectangleBoundingBox Bounding2D(this Entity? entity, CaseView viewOrientation = CaseView.Undefined)
        {
            if (entity == null)
                return new RectangleBoundingBox();

            // An Undefined argument falls back to the entity's own view.
            viewOrientation = viewOrientation == CaseView.Undefined ? entity.ViewOrientation() : viewOrientation;

            // Corners of the entity's box are taken on the view's plane, and the cases below index
            // into that corner list.
            var points = Utility.GetCornersOnPlane(viewOrientation.AsPlane(), entity.BoxMin, entity.BoxMax);

            var first = new Point2D();
            var second = new Point2D();

            switch (viewOrientation)
            {
                case CaseView.Top:
                    // Top and Right read the corners directly with no sign change, matching
                    // ToPoint2D.
                    first.X = points[0].X;
                    second.X = points[2].X;

                    first.Y = points[0].Z;
                    second.Y = points[2].Z;

                    break;

                case CaseView.Bottom:
                    // Bottom mirrors X (see ToPoint2D), so the corners are read in reverse order
                    // and negated, which keeps first.X at or below second.X.
                    first.X = -points[3].X;
                    second.X = -points[1].X;

                    first.Y = points[3].Z;
                    second.Y = points[1].Z;
                    break;

                case CaseView.Left:
                    // Left maps -Y onto the view's X axis, so the corners are swapped and
                    // negated in the same way.
                    first.X = -points[1].Y;
                    second.X = -points[0].Y;

                    first.Y = points[0].Z;
                    second.Y = points[3].Z;
                    break;

                case CaseView.Right:
                    first.X = points[0].Y;
                    second.X = points[1].Y;

                    first.Y = points[0].Z;
                    second.Y = points[3].Z;
                    break;

                case CaseView.Front:
                    // Front reads X and Y as stored. Back below keeps X but flips Y.
                    first.X = points[0].X;
                    second.X = points[1].X;

                    first.Y = points[0].Y;
                    second.Y = points[2].Y;
                    break;

                case CaseView.Back:
                    first.X = points[0].X;
                    second.X = points[1].X;

                    // Back negates Y, so corner 2 supplies the lower bound and corner 1 the upper
                    // one after the sign flip.
                    first.Y = -points[2].Y;
                    second.Y = -points[1].Y;
                    break;
            }

            // This rounds to two decimals, while most other helpers here round to one. Views with
            // no case, such as Undefined, leave both points at (0, 0).
            return new RectangleBoundingBox(first.Round(2), second.Round(2));
        }

        public static RectangleBoundingBox Bounding2D(this IEnumerable<Entity> input, CaseView caseView)
        {
            var corners = new List<Point3D>();
            foreach (var entity in input)
            {
                corners.Add(entity.BoxMin);
                corners.Add(entity.BoxMax);
            }

            // The union of all entity boxes is found first and then projected without any sign
            // changes, the same way RectangleBoundingBox does it.
            Utility.BoundingBox(corners, out Point3D boxMin, out Point3D boxMax);

            var first = new Point2D();
            var second = new Point2D();

            switch (caseView)
            {
                case CaseView.Top or CaseView.Bottom:

                    first.X = boxMin.X;
                    second.X = boxMax.X;

                    first.Y = boxMin.Z;
                    second.Y = boxMax.Z;


                    break;

                case CaseView.Left or CaseView.Right:

                    first.X = boxMin.Y;
                    second.X = boxMax.Y;

                    first.Y = boxMin.Z;
                    second.Y = boxMax.Z;

                    break;

                default:

                    first.X = boxMin.X;
                    second.X = boxMax.X;

                    first.Y = boxMin.Y;
                    second.Y = boxMax.Y;


                    break;
            }

            // Rounded to one decimal, unlike the two decimals of the single-entity overload.
            return new RectangleBoundingBox(first.Round(), second.Round());
        }


        public static PresetComponent ToPresetComponent(this Entity? entity, string? newComponentId = null)
        {
            // newComponentId replaces the component's Code when given. Entities without component
            // data give an empty PresetComponent.
            return entity?.EntityData is CaseComponent
                ? new PresetComponent(
                    newComponentId ?? entity.Code()!,
                    entity.ParentReference(),
                    entity.Tag(),
                    entity.RotationAngle(),
                    entity.Id(),
                    entity.Anchors(),
                    entity.CaseComponent()!.VectorRotation,
                    entity.ComponentId()!)
                : new PresetComponent
                {
                };
        }

        public static EntityList ToEntityList(this IEnumerable<Entity> input)
        {
            var list = new EntityList();
            list.AddRange(input);
            return list;
        }

        /// <summary>
        ///     determines given entities parent, by default.
        /// </summary>
        public static BlockReference? FindClosestParent(this Entity? input,
            IReadOnlyList<Entity>? sourceList,
            Point2D? insertionPointOnView = null,
            params ComponentCategory[] allowedParentTypes)
        {
            // A null input gives Undefined here, and ByView then looks for entities with that
            // view.
            var view = input.ViewOrientation();
            var possibleParents = new List<BlockReference>();

            // Without an explicit point, the input is cast to BlockReference, which throws when it
            // is some other type.
            var checkPoint = insertionPointOnView ?? ((BlockReference)input!).InsertionPoint.ToPoint2D(view);

            // Candidates are the source entities in the same view, minus boolean and cut results
            // and the input itself, optionally narrowed to the allowed categories. ByView needs
            // component data on every source entity, and Cast needs every survivor to be a
            // BlockReference.
            var withoutIt = OriginalEntities(sourceList!.ByView(view))
                .Where(x => x.Id() != input.Id())
                .WhereIf(allowedParentTypes.IsUsable(),
                    x => allowedParentTypes!.Contains(x.Category()))
                ?.Cast<BlockReference>().ToList();

            if (withoutIt.IsNotUsable())
                return null;

            foreach (var blockReference in withoutIt!)
            {
                // Each candidate's 3D box is flattened onto the view, and a point lying on the
                // edge still counts as inside.
                var newBbox = new BoundingBox2D(blockReference.BoxMin, blockReference.BoxMax, view);

                if (Utility.IsPointInsideOrOntoBBox2D(checkPoint, newBbox.BoxMin, newBbox.BoxMax))
                {
                    possibleParents.Add(blockReference);
                }
            }

            if (possibleParents.IsNotUsable())
            {
                //find closest insertion point compared to given insertion point if there is no parent found by default.
                possibleParents.Add(withoutIt!.OrderBy(x => Point2D.Distance(checkPoint, x.InsertionPoint2D())).First());
            }
            else
            {
                // Among boxes that contain the point, the one reaching furthest toward the viewer
                // wins, and the nearest insertion point breaks ties. Example in Front (+Z): A with
                // BoxMax.Z 18 and B with BoxMax.Z 36 both contain the point, so B is returned.
                possibleParents = possibleParents.OrderByDescending(x => MaxParentValue(x, view))
                    .ThenBy(x => Math.Abs(Point2D.Distance(checkPoint, x.InsertionPoint2D()))).ToList();
            }

            return possibleParents.FirstOrDefault();
        }

        /// <summary>
        /// Returns the extent of the parent along the view vector: BoxMin when that vector is a
        /// negative axis, otherwise BoxMax, taken as a dot product and made absolute. Example: for
        /// Left the vector is -X, so BoxMin.X = -40 gives 40.
        /// </summary>
        private static double MaxParentValue(BlockReference possibleParent, CaseView view)
        {
            var vectorMap = view.ToVector3D();
            // The box corner is rounded to one decimal before the dot product, so depths that
            // differ only by float noise tie and fall through to the distance ordering.
            return Math.Abs((view.ToVector3D().IsNegative() ? possibleParent.BoxMin : possibleParent.BoxMax).Round().AsVector * vectorMap);
        }

        public static IEnumerable<Entity> ByIds(this IEnumerable<Entity>? input, IEnumerable<string> ids)
        {
            // Entities need component data and an Id found in ids. ids is enumerated again for
            // each entity.
            return input!.IsNullOrEmpty()
                ? Array.Empty<Entity>()
                : input!.Where(x => x.CaseComponent() != null && ids.Any(s => s == x.Id()));
        }

        public static IEnumerable<Entity> ByMovable(this IEnumerable<Entity>? input)
        {
            var collection = input!.ToList();
            // Entities without a component are excluded. A null input throws in ToList.
            return collection is not null && !collection.IsNullOrEmpty()
                ? collection!.Where(x => x.CaseComponent()?.Movable == true)
                : Array.Empty<Entity>();
        }

        public static IEnumerable<Entity> VisibleOnly(this IEnumerable<Entity>? input)
        {
            var entities = input as Entity[] ?? input!.ToArray();

            // Only Visible entities are kept. A null input throws when it is copied.
            return entities is not null && !entities.IsNullOrEmpty()
                ? entities.Where(x => x.Visible)
                : Array.Empty<Entity>();
        }


        public static IEnumerable<Entity> ByCategory(this IReadOnlyList<Entity>? input, ComponentCategory category, bool visibleOnly = true)
        {
            var result = input is not null && !input.IsNullOrEmpty()
                ? input.Where(x => x.CaseComponent()?.CategoryType == category)
                : Array.Empty<Entity>();

            // Hidden entities are dropped unless visibleOnly is false.
            return !visibleOnly ? result : result.Where(x => x.Visible);
        }

        public static IEnumerable<Entity> ByCategories(this IReadOnlyList<Entity>? input, params ComponentCategory[] categories)
        {
            return input is not null && !input.IsNullOrEmpty()
                ? input.Where(x => x.CaseComponent() != null && categories.Any(s => s == x.Category()))
                : Array.Empty<Entity>();
        }

        public static IEnumerable<Entity> BySubCategories(this IReadOnlyList<Entity>? input, params ComponentSubCategory[] subCategories)
        {
            return input is not null && !input.IsNullOrEmpty()
                ? input.Where(x => x.CaseComponent() != null && subCategories.Any(s => s == x.SubCategory()))
                : Array.Empty<Entity>();
        }

        public static IEnumerable<Entity> ByCategory(this IReadOnlyList<Entity>? input, ComponentCategory category, CaseView caseView)
        {
            // Unlike the overload above, this one does not filter on visibility.
            return input is not null && !input.IsNullOrEmpty()
                ? input.Where(x => x.CaseComponent()?.CategoryType == category && x.CaseComponent()?.CaseView == caseView)
                : Array.Empty<Entity>();
        }

        public static IEnumerable<Entity> BySubCategory(this IEnumerable<Entity>? input, ComponentSubCategory subCategory)
        {
            return !input.IsNullOrEmpty()
                ? input!.Where(x => x.CaseComponent()?.SubCategoryType == subCategory)
                : Array.Empty<Entity>();
        }

        public static IEnumerable<Entity> BySubCategory(this IEnumerable<Entity>? input, ComponentSubCategory subCategory, CaseView caseView)
        {
            var list = input!.ToList();
            return !list.IsNullOrEmpty()
                ? list!.Where(x => x.CaseComponent()?.SubCategoryType == subCategory && x.CaseComponent()?.CaseView == caseView)
                : Array.Empty<Entity>();
        }

        public static IEnumerable<Entity> ByAllowedParents(this IReadOnlyList<Entity>? input, AllowedParents allowedParents)
        {
            // The component, which may be null, is passed straight to AllowedParents.IsAllowedFor,
            // and that method alone decides.
            return !input.IsNullOrEmpty()
                ? input.Where(x => allowedParents.IsAllowedFor(x.CaseComponent()))
                : Array.Empty<Entity>();
        }


        public static IEnumerable<Entity> ByTag(this IEnumerable<Entity>? input, string tag)
        {
            var collection = input!.ToList();
            // An empty collection or an unusable tag gives an empty result. Otherwise tags are
            // compared with exact ordinal equality.
            return !collection.IsNullOrEmpty() && !tag.IsNotUsable()
                ? collection!.Where(x => x.Tag() == tag)
                : Array.Empty<Entity>();
        }

        public static Entity? ById(this IEnumerable<Entity>? input, string id)
        {
            // Returns the first match, and null for an empty or null input.
            if (!input.IsNullOrEmpty())
                return input!.FirstOrDefault(x => x.Id() == id);

            return null;
        }


        public static IEnumerable<Entity> ByView(this IEnumerable<Entity>? input, CaseView caseView)
        {
            // The input is copied first, so a null input throws. Every entity must carry component
            // data for the CaseView read.
            IEnumerable<Entity> collection = [.. input!];

            return !collection.IsNullOrEmpty() ? collection.Where(x => x.CaseComponent()!.CaseView == caseView) : Array.Empty<Entity>();
        }

        public static IEnumerable<Entity> ByRelatedView(this IEnumerable<Entity>? input, CaseView caseView)
        {
            IEnumerable<Entity> collection = [.. input!];

            // Entities without a component have no related views and never match.
            return !collection.IsNullOrEmpty() ? collection.Where(x => x.RelatedViewOrientations().Contains(caseView)) : Array.Empty<Entity>();
        }


        public static IEnumerable<Entity> ByParent(this IEnumerable<Entity>? input, string? parent)
        {
            var collection = input!.ToList();
            // When parent is null, entities whose component has a null ParentReference match, and
            // so do entities with no component at all, because x.CaseComponent()?.ParentReference
            // is then null too.
            return !collection.IsNullOrEmpty()
                ? collection!.Where(x => x.CaseComponent()?.ParentReference == parent)
                : Array.Empty<Entity>();
        }


        public static IEnumerable<Entity> ByLayerName(this IEnumerable<Entity>? input, string layerName)
        {
            var collection = input!.ToList();
            // Only names accepted by LayerNames.ValidLayerName are searched, and the match is
            // exact and case-sensitive.
            return !collection.IsNullOrEmpty() && LayerNames.ValidLayerName(layerName)
                ? collection!.Where(x => x.LayerName.Equals(layerName))
                : Array.Empty<Entity>();
        }

        public static IEnumerable<Entity> OriginalEntities(this IEnumerable<Entity>? input)
        {
            // Entities whose Id contains either result marker are treated as derived copies and
            // removed.
            return input is not null && !input.IsNullOrEmpty()
                ? input.Where(x => x.Id().DoesNotContain("BOOLEAN_RESULT") && x.Id().DoesNotContain("CUTTED_RESULT"))
                : Array.Empty<Entity>();
        }


        public static bool HasBooleanedResult(this IEnumerable<Entity> input, string id)
        {
            // True when another entity's Id contains this id and the BOOLEAN_RESULT marker, which
            // is how an entity is detected as having a boolean copy.
            return input.Any(x => x.Id() != id && x.Id().Contains(id) && x.Id().Contains("BOOLEAN_RESULT"));
        }


        public static bool HasCuttedResult(this IEnumerable<Entity> input, string id)
        {
            // Same test as HasBooleanedResult, using the CUTTED_RESULT marker.
            return input.Any(x => x.Id() != id && x.Id().Contains(id) && x.Id().Contains("CUTTED_RESULT"));
        }


        public static List<Entity> GetAllChildEntities(this Entity input, EntityList entityList)
        {
            var entities = new List<Entity>();

            // Children are found by the input's Id with any "|" suffix removed, and children that
            // have boolean or cut copies are skipped. Each child is added before its own
            // descendants, so the list is in pre-order. Parent references must form a tree, since
            // a cycle would recurse without end.
            foreach (var entity in entityList.ByParent(input.Id().OriginalId())
                         .Where(x => !entityList.HasBooleanedResult(x.Id()) && !entityList.HasCuttedResult(x.Id())))
            {
                entities.Add(entity);
                entities.AddRange(entity.GetAllChildEntities(entityList));
            }

            return entities;
        }


        public static Point3D Center(this BoundingBox? boundingBox)
        {
            // Same midpoint and rounding as Center(Entity). A null box gives the origin.
            return boundingBox == null ? Point3D.Origin : ((boundingBox.BoxMax + boundingBox.BoxMin) / 2).Round();
        }


        public static BoundingBox BoundingBox(this IEnumerable<Entity>? input)
        {
            var corners = new List<Point3D>();

            // Entities without a BoxMin or BoxMax are skipped. When none remain, a zero-size box
            // at the origin is returned.
            IEnumerable<Entity> entities = [.. input!.Where(x => x.BoxMin != null && x.BoxMax != null)];

            if (entities.IsNotUsable())
            {
                return new BoundingBox(Point3D.Origin, Point3D.Origin);
            }

            corners.AddRange(entities.Select(x => x.BoxMin));
            corners.AddRange(entities.Select(x => x.BoxMax));

            // The overall min and max corners are taken from every entity's corners.
            Utility.BoundingBox(corners, out Point3D p1, out Point3D p2);
            return new BoundingBox(p1, p2);
        }

        public static BoundingBox BoundingBoxWithoutFasteners(this BlockReference? entity, BlockKeyedCollection blocks, bool translated = false)
        {
            // The block's entities are resolved through the block collection, and those on the
            // FASTENER layer or without boxes are dropped. When none remain, the reference's own
            // box is returned.
            var enumerable = entity!.GetEntities(blocks).Where(x => x.LayerName != "FASTENER").Where(x => x.BoxMin != null && x.BoxMax != null).ToList();
            if (enumerable.IsNotUsable())
            {
                return new BoundingBox(entity.BoxMin, entity.BoxMax);
            }

            Point3D p1, p2;

            // With one entity, its box is taken, placed by the block transform when translated is set.
            if (enumerable.Count == 1)
            {
                // The corners are cloned, so transforming them does not move the child entity's
                // own box.
                p1 = (Point3D)enumerable.First().BoxMin.Clone();
                p2 = (Point3D)enumerable.First().BoxMax.Clone();
                if (translated)
                {
                    Utility.GetBoundingBoxTransformed(entity.Transformation, p1, p2, out p1, out p2);
                }

                return new BoundingBox(p1, p2);
            }

            var corners = enumerable.Select(x => x.BoxMin).ToList();
            corners.AddRange(enumerable.Select(x => x.BoxMax));

            // With translated set, the corners are carried through the block's transformation.
            // Otherwise the box stays in the block's own coordinates.
            if (translated)
                Utility.ComputeBoundingBox(entity.Transformation, corners, out p1, out p2);
            else
                Utility.BoundingBox(corners, out p1, out p2);

            return new BoundingBox(p1, p2);
        }

        public static Plane GetMirrorPlane(this MirrorType mirrorType, CaseView view)
        {
            // Example: a Horizontal mirror in Front gives YZ and a Vertical mirror in Front gives
            // XZ. Other mirror types use the AsPlane grouping.
            return mirrorType switch
            {
                MirrorType.Horizontal => view is CaseView.Left or CaseView.Right ? Plane.XZ : Plane.YZ,
                MirrorType.Vertical => view is CaseView.Front or CaseView.Back ? Plane.XZ : Plane.XY,
                _ => view is CaseView.Top or CaseView.Bottom ? Plane.ZX : view is CaseView.Left or CaseView.Right ? Plane.YZ : Plane.XY
            };
        }

        public static Orientation GetOrientation(this Entity? entity)
        {
            // Only a rotation of exactly 0 or ±180 counts as Horizontal. 90, 360 and 179.9 all
            // give Vertical, because the angle is not normalized here. Non-component data gives
            // Undefined.
            return entity is null
                ? Orientation.Undefined
                : entity.EntityData is CaseComponent rot
                    ? Math.Abs(rot.Rotation) == 0 || Math.Abs(rot.Rotation) == 180 ? Orientation.Horizontal : Orientation.Vertical
                    : Orientation.Undefined;
        }

        public static AllowedParents AllowedParents(this Entity? entity)
        {
            // Entities without a component get a new default AllowedParents instance.
            return entity?.EntityData is CaseComponent component ? component.AllowedParents : new AllowedParents();
        }
    }
}
