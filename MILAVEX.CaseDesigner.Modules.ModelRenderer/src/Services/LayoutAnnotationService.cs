/*
 * Draws and clears dimension annotations for the selected component in the 2D view of an Eyeshot
 * scene. AddDimensionLineAndLabelsAsync first clears earlier annotations through
 * RemoveDistanceLinesAsync. It then builds lines from the component's extents to the case's
 * overall bounding box, adds them to the renderer's entities, and derives one value label per line
 * plus an optional zone-size label. Lines are tagged with a dedicated layer name, which is how
 * later calls find and remove them, and labels are cleared only when such lines were removed.
 * General settings choose both the extent strategy and the unit system shown.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Settings;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;
using Units = MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;
using System.Linq;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services
{
    public class LayoutAnnotationService : ILayoutAnnotationService
    {
        //Fields: 
        private const string layerDimensionLines = "DIMENSION_LINE";
        private readonly IEyeShotModelerService _eyeShotModelerService;
        private readonly EyeShotRendererService _eyeShotRendererService;
        private readonly IPickStateService _pickStateService;
        private readonly GeneralSettings _generalSettings;

        /// <summary>
        /// Entities held by the modeler service, used only to resolve a zone's parent, whereas the
        /// case extents come from the renderer's entities.
        /// </summary>
        private IReadOnlyList<Entity> ModelerEntities => _eyeShotModelerService.ModelerEntities;

        public LayoutAnnotationService(IEyeShotModelerService eyeShotModelerService, EyeShotRendererService eyeShotRendererService,
            IPickStateService pickStateService, IEnumerable<ISettings> settings)
        {
            _eyeShotModelerService = eyeShotModelerService;
            _eyeShotRendererService = eyeShotRendererService;
            _pickStateService = pickStateService;
            _generalSettings = settings.GetByTypeOrDefault<GeneralSettings>();
        }

        /// <summary>
        /// Recomputed on every read from the renderer's case-category entities, so
        /// CreateDimensionLines and AddDistanceLabel derive it again for each use rather than
        /// caching it.
        /// </summary>
        private BoundingBox? ModelBoundingBox
        {
            get
            {
                var modelerEntitiesByCase = _eyeShotRendererService.Entities.ByCategory(ComponentCategory.Case);
                return modelerEntitiesByCase?.BoundingBox();
            }
        }

        public async Task<bool> AddDimensionLineAndLabelsAsync()
        {
            // Clearing runs before every check, so switching to 3D or deselecting also removes
            // stale annotations.
            await RemoveDistanceLinesAsync();
            if (_eyeShotRendererService.ScreenMode != ScreenMode.ScreenMode2D)
                return true;

            var entity = _eyeShotRendererService.SelectedEntity;  //if nothing is found return null
            if (entity == null)
                return true;
            // Non-movable components get no annotations, though earlier ones have already been
            // cleared above.
            if (!entity.Movable())
                return true;

            // The same list feeds CreateLabels, giving one distance label per line in the same
            // order.
            var lines = CreateDimensionLines(entity);
            _eyeShotRendererService.Entities.AddRange(lines);

            var labels = CreateLabels(entity, lines);
            _eyeShotRendererService.AddLabels(labels);

            return true;
        }

        public async Task<bool> RemoveDistanceLinesAsync()
        {
            // Removal is keyed on the layer set by GetLine, and existing labels are left untouched
            // when no tagged lines were found.
            if (_eyeShotRendererService.Entities.Reduce(o => o.LayerName == layerDimensionLines) > 0)
                _eyeShotRendererService.RemoveLabels();

            // Completes synchronously, and the result is always true.
            return await Task.FromResult(true);
        }

        List<Entity> CreateDimensionLines(Entity entity)
        {
            var result = new List<Entity>();
            var center = entity.Center();

            // Axis directions follow the entity's own orientation, so the dot products below give
            // coordinates along its rotated axes.
            var entityVectorX = entity.Direction(Vector3D.AxisX);
            var entityVectorY = entity.Direction(Vector3D.AxisY);

            var entityBoundingBox = GetEntityDimensioningBoundingBox(entity);

            var projectionX = entityVectorX * entityBoundingBox.BoxMin.AsVector;
            var modelProjectionX = entityVectorX * ModelBoundingBox.BoxMin.AsVector;
            var p0 = center.SetPoint3DComponentValue(entityVectorX, projectionX);
            var p1 = center.SetPoint3DComponentValue(entityVectorX, modelProjectionX);
            result.Add(GetLine(p0, p1));

            // The same steps for the max side give the gap to the case's upper edge.
            projectionX = entityVectorX * entityBoundingBox.BoxMax.AsVector;
            modelProjectionX = entityVectorX * ModelBoundingBox.BoxMax.AsVector;
            p0 = center.SetPoint3DComponentValue(entityVectorX, projectionX);
            p1 = center.SetPoint3DComponentValue(entityVectorX, modelProjectionX);
            result.Add(GetLine(p0, p1));

            //Ignore Y axis distance settings for case dimension calculation (but always do horizontal lines for beam extrusions)
            if(entity.AllowedParents().OnlyAngleExtrusions)
                return result;

            // Vertical gaps are built max side first and then min, and the label order follows
            // that sequence.
            var projectionY = entityVectorY * entityBoundingBox.BoxMax.AsVector;
            var modelProjectionY = entityVectorY * ModelBoundingBox.BoxMax.AsVector;
            var p00 = center.SetPoint3DComponentValue(entityVectorY, projectionY);
            var p11 = center.SetPoint3DComponentValue(entityVectorY, modelProjectionY);
            result.Add(GetLine(p00, p11));

            projectionY = entityVectorY * entityBoundingBox.BoxMin.AsVector;
            modelProjectionY = entityVectorY * ModelBoundingBox.BoxMin.AsVector;
            p00 = center.SetPoint3DComponentValue(entityVectorY, projectionY);
            p11 = center.SetPoint3DComponentValue(entityVectorY, modelProjectionY);
            result.Add(GetLine(p00, p11));

            return result;
        }

        BoundingBox GetEntityDimensioningBoundingBox(Entity entity)
        {
            // Any strategy other than the two named ones collapses the box to the center, so
            // distances are then measured from the entity center.
            switch (_generalSettings.ComponentDimensioningStrategy)
            {
                case ComponentDimensioningStrategy.BoundingBox:
                    return new BoundingBox(entity.BoxMin, entity.BoxMax);
                case ComponentDimensioningStrategy.Actual:
                    // Uses the tool shape's extents when a solid can be obtained, otherwise falls
                    // back to the entity's own box.
                    var entitySolid = _eyeShotModelerService.GetToolshapeAsSolid(entity as BlockReference);
                    if (entitySolid != null)
                        return new BoundingBox(entitySolid.BoxMin, entitySolid.BoxMax);
                    return new BoundingBox(entity.BoxMin, entity.BoxMax);
                default:
                    return new BoundingBox(entity.Center(), entity.Center());
            }
        }

        Line GetLine(Point3D startPoint, Point3D endPoint)
        {
            Line line = new(startPoint, endPoint);
            line.Color = _eyeShotRendererService.SelectionColor;
            line.ColorMethod = colorMethodType.byLayer;
            // This layer name is the only marker RemoveDistanceLinesAsync uses to find these lines
            // again.
            line.LayerName = layerDimensionLines;
            return line;
        }

        List<Label> CreateLabels(Entity entity, IEnumerable<Entity> lines)
        {
            var result = new List<Label>();
            // The cast holds because every entry comes from GetLine.
            foreach (var line in lines.Cast<Line>())
                result.Add(AddDistanceLabel(entity, line));
            // Only case middle areas get the extra zone-size label, appended after the distance
            // labels.
            if (entity.SubCategory() == ComponentSubCategory.CaseMiddleArea)
                result.Add(AddDimensionLabel(entity));
            return result;
        }

        LeaderAndText AddDistanceLabel(Entity entity, Line dimensionLine)
        {
            // The line's box size holds its absolute extents per axis, so normalizing yields the
            // positive unit axis it runs along; e.g. a line from (150,0,0) to (0,0,0) gives
            // (1,0,0) and a distance of 150.
            var entityVector = ((Point3D)dimensionLine.BoxSize).AsVector;
            entityVector.Normalize();
            var distance = Point3D.Distance(dimensionLine.StartPoint, dimensionLine.EndPoint);
            var modelSize = entityVector * ((Point3D)ModelBoundingBox.Size).AsVector;
            var entitySize = entityVector * ((Point3D)entity.BoxSize).AsVector;
            // The remainder is the room left on that axis: a case 600 wide and an entity 100 wide
            // give 500, used as the label's upper bound.
            var rest = modelSize - entitySize;
            // Converted to imperial when configured, then rounded to one decimal; the remainder is
            // converted but not rounded.
            double length = Math.Round(_generalSettings.UnitSystem == Units.UnitSystem.Imperial ? Units.UnitExtensions.ToImperial(Units.UnitSets.Length, distance) : distance, 1);
            if (_generalSettings.UnitSystem == Units.UnitSystem.Imperial)
                rest = Units.UnitExtensions.ToImperial(Units.UnitSets.Length, rest);
            var labelData = new ValueLabel()
            {
                Type = ValueLabelType.ModelWidthHeight,
                EntityName = entity.Id(),
                OldValue = length,
                NewValue = 0,
                MaxValue = rest,
                Vector = dimensionLine.Tangent
            };
            var label = new LeaderAndText(GetLabelCenter(entity, dimensionLine),
                length.ToString(CultureInfo.CurrentCulture), new Font("Arial", 10, FontStyle.Bold), Color.Black, new Vector2D())
            { FillColor = Color.White, CornerRadius = 1, Alignment = ContentAlignment.MiddleCenter, LabelData = labelData };
            return label;
        }

        static Point3D GetLabelCenter(Entity entity, Line dimensionLine)
        {
            // Picks the entity box corner on the side the line's tangent points to and places the
            // label at that coordinate on the line's start point, which lies on the entity side of
            // the line.
            var projection = (dimensionLine.Tangent.IsNegative() ? entity.BoxMin : entity.BoxMax).AsVector * dimensionLine.Tangent;
            return dimensionLine.StartPoint.SetPoint3DComponentValue(dimensionLine.Tangent, projection);
        }

        LeaderAndText AddDimensionLabel(Entity entity)
        {
            // Size along the entity's own X axis; the dot product can be negative for a reversed
            // direction, hence Math.Abs after rounding to one decimal.
            var distance = Math.Abs(Math.Round(entity.Direction(Vector3D.AxisX) * ((Point3D)entity.BoxSize).AsVector, 1));
            // The parent is looked up by reference among the modeler's entities, and its 2D bounds
            // give the zone's upper limit: width for horizontal zones and height otherwise.
            var parentBounding = ModelerEntities.ById(entity.ParentReference()).Bounding2D();
            var labelData = new ValueLabel()
            {
                Type = ValueLabelType.ZoneWidthHeight,
                EntityName = entity.Id(),
                OldValue = distance,
                NewValue = 0,
                MaxValue = entity.GetOrientation() == Orientation.Horizontal ? parentBounding.Width : parentBounding.Height
            };
            // Anchored at the entity center with a yellow fill, unlike the white distance labels
            // placed along the lines.
            var label = new LeaderAndText(entity.Center(), distance.ToString(CultureInfo.CurrentCulture), new Font("Arial", 10, FontStyle.Bold), Color.Black, new Vector2D())
            { FillColor = Color.Yellow, CornerRadius = 1, Alignment = ContentAlignment.MiddleCenter, LabelData = labelData };
            return label;
        }
    }
}
