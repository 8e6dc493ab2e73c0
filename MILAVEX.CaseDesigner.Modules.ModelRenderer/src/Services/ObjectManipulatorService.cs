/*
 * Limits and applies mouse-driven moves of the selected entity in an Eyeshot viewport.
 * EnableManipulator builds a screen rectangle that limits where the mouse may drag, so the entity
 * stays inside the extrusions around it, and starts the manipulator. Apply then reads the
 * manipulator's transformation, cancels the manipulator and raises EndDragging with the entity id.
 * The _dragging flag keeps each call from acting twice: a second EnableManipulator during a drag,
 * or an Apply with no drag, does nothing.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using Size = System.Drawing.Size;
using System.Linq;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

public class ObjectManipulatorService : IObjectManipulatorService
{
  private readonly EyeShotRendererService _eyeShotRendererService;
  /// <summary>
  /// Set only once dragging has begun and cleared only in Apply, so it marks the span between the
  /// two calls.
  /// </summary>
  private bool _dragging;
  public bool IsActive => _dragging;
  private readonly IEyeShotModeler _eyeshotModeler;

  public event EventHandler<ObjectManipulatorEventArgs>? EndDragging;
  public event EventHandler<ObjectManipulatorEventArgs>? StartDragging;
  public event EventHandler<ObjectManipulatorEventArgs>? OnDrag;

  public ObjectManipulatorService(EyeShotRendererService eyeShotRendererService, IEyeShotModeler eyeshotModeler)
  {
    _eyeShotRendererService = eyeShotRendererService;
    _eyeshotModeler = eyeshotModeler;
  }

  public void EnableManipulator(MouseButtonEventArgs e)
  {
    if (!_dragging)
    {
      if (_eyeShotRendererService.SelectedEntity == null) { return; } //Cant move null entity

      var bounds = GetBounds(e);
      ((MyObjectManipulator)_eyeShotRendererService.Manipulator).EnableDragging(_eyeShotRendererService.ActiveViewport, e, bounds);
      _eyeShotRendererService.Invalidate(false);
      _dragging = true;
    }
  }

  public void Apply()
  {
    if (_dragging)
    {
      // The transformation is cloned before Cancel, so the event carries a copy taken before the
      // manipulator is cancelled.
      var transformation = (Transformation)_eyeShotRendererService.Manipulator.Transformation.Clone();
      _eyeShotRendererService.Manipulator.Cancel();
      _dragging = false;
      EndDragging?.Invoke(this, new ObjectManipulatorEventArgs(_eyeShotRendererService.SelectedEntity.Id(), transformation));
    }
  }

  private Rectangle GetBounds(MouseEventArgs e)
  {

    // An empty id means no parent filter, so every extrusion in the model counts toward the
    // container box.
    var specificParentId = string.Empty;
    if (_eyeShotRendererService.SelectedEntity.AllowedParents().OnlyAngleExtrusions)
    {
      specificParentId = _eyeShotRendererService.SelectedEntity.ParentReference();
    }
    var box = GetBoundingBox(specificParentId);
    var rect = GetRectangleForBoundingBox(box);
    var meRect = GetRectangleForBoundingBox(new BoundingBox(_eyeShotRendererService.SelectedEntity.BoxMin, _eyeShotRendererService.SelectedEntity.BoxMax));
    var pos = _eyeShotRendererService.GetMousePosAsDrawingPoint(e);

    // These are the distances from the mouse to each edge of the entity's own screen rectangle.
    var leftSide = Math.Abs(pos.X - meRect.X);
    var rightSide = Math.Abs(meRect.Right - pos.X);
    var topSide = Math.Abs(pos.Y - meRect.Y);
    var bottomSide = Math.Abs(meRect.Bottom - pos.Y);

    Point newLocation = new();
    Size newSize = new();

    // If the entity is at least as wide as its container, the width stays 0 and X is pinned to the
    // container's centre, so the entity cannot move sideways.
    if (meRect.Width >= rect.Width)
    {
      //Center
      newLocation.X = rect.Location.X + rect.Width / 2;
    }
    else
    {
      // The mouse range is the container shrunk by the mouse's offset inside the entity. For a
      // container at X 100 with width 300, an entity spanning 150 to 200 and the mouse at 170, the
      // offsets are 20 and 30, so the mouse may range over 120 to 370 and the entity stays within
      // 100 to 400.
      newLocation.X = rect.Location.X + leftSide;
      newSize.Width = rect.Width - leftSide - rightSide;
    }

    // This applies the same rule vertically.
    if (meRect.Height >= rect.Height)
    {
      //Center
      newLocation.Y = rect.Location.Y + rect.Height / 2;
    }
    else
    {
      newLocation.Y = rect.Location.Y + topSide;
      newSize.Height = rect.Height - topSide - bottomSide;
    }


    var newRectangle = new Rectangle(newLocation, newSize);
    return newRectangle;
  }

  private Rectangle GetRectangleForBoundingBox(BoundingBox boundingBox)
  {
    // For Isometric both corners stay at the origin, so the result is a zero-size rectangle.
    Point3D topLeft = new Point3D();
    Point3D topRight = new Point3D();
    // Each view picks two opposite box corners that project to the rectangle's top-left and the
    // corner diagonal to it.
    switch (_eyeShotRendererService.CurrentViewOrientation)
    {
      case CaseView.Isometric:
        break;
      case CaseView.Top:
        topLeft = new Point3D(boundingBox.BoxMin.X, boundingBox.BoxMin.Y, boundingBox.BoxMax.Z);
        topRight = new Point3D(boundingBox.BoxMax.X, boundingBox.BoxMin.Y, boundingBox.BoxMin.Z);
        break;
      case CaseView.Bottom:
        topLeft = new Point3D(boundingBox.BoxMax.X, boundingBox.BoxMax.Y, boundingBox.BoxMax.Z);
        topRight = new Point3D(boundingBox.BoxMin.X, boundingBox.BoxMax.Y, boundingBox.BoxMin.Z);
        break;
      case CaseView.Front:
        topLeft = new Point3D(boundingBox.BoxMin.X, boundingBox.BoxMax.Y, boundingBox.BoxMax.Z);
        topRight = new Point3D(boundingBox.BoxMin.X, boundingBox.BoxMin.Y, boundingBox.BoxMin.Z);
        break;
      case CaseView.Back:
        topLeft = new Point3D(boundingBox.BoxMax.X, boundingBox.BoxMin.Y, boundingBox.BoxMax.Z);
        topRight = new Point3D(boundingBox.BoxMax.X, boundingBox.BoxMax.Y, boundingBox.BoxMin.Z);
        break;
      case CaseView.Left:
        topLeft = new Point3D(boundingBox.BoxMin.X, boundingBox.BoxMax.Y, boundingBox.BoxMax.Z);
        topRight = new Point3D(boundingBox.BoxMax.X, boundingBox.BoxMin.Y, boundingBox.BoxMax.Z);
        break;
      case CaseView.Right:
        topLeft = new Point3D(boundingBox.BoxMin.X, boundingBox.BoxMin.Y, boundingBox.BoxMin.Z);
        topRight = new Point3D(boundingBox.BoxMax.X, boundingBox.BoxMax.Y, boundingBox.BoxMin.Z);
        break;
    }

    var viewportHeight = _eyeShotRendererService.ActiveViewport.Size.Height;
    var topLeftPoint = _eyeShotRendererService.WorldToScreen(topLeft).Round();
    // Y is mirrored within the viewport height so it matches the Drawing rectangle's coordinates.
    topLeftPoint.Y = viewportHeight - topLeftPoint.Y;
    var topRightPoint = _eyeShotRendererService.WorldToScreen(topRight).Round();
    topRightPoint.Y = viewportHeight - topRightPoint.Y;
    // Absolute differences keep the size non-negative whichever way the corners project.
    var size = new Size((int)Math.Abs(topRightPoint.X - topLeftPoint.X), (int)Math.Abs(topLeftPoint.Y - topRightPoint.Y));

    Rectangle rectangle = new Rectangle(new Point((int)topLeftPoint.X, (int)topLeftPoint.Y), size);



    return rectangle;
  }

  private BoundingBox GetBoundingBox(string? specificParentId = null)
  {
    var blockRefs = new List<BlockReference>();
    // Only extrusions and extruded angle, T and combo kits are collected, optionally narrowed to
    // the one parent id.
    blockRefs.AddRange(_eyeshotModeler.ModelEntities
      .WhereIf(specificParentId.IsUsable(), x => x.Id() == specificParentId)
      .Where(x => x.Category() == ComponentCategory.Extrusion ||
                  x.SubCategory() == ComponentSubCategory.ExtrudedAngleKit ||
                  x.SubCategory() == ComponentSubCategory.ExtrudedTKit ||
                  x.SubCategory() == ComponentSubCategory.ExtrudedCombo)
      .OriginalEntities()
      .Cast<BlockReference>());

    var points = new List<Point3D>();
    foreach (var blockRef in blockRefs)
    {
      // Fasteners are left out of each box. A null box is skipped.
      var box = blockRef.BoundingBoxWithoutFasteners(_eyeshotModeler.ModelBlocks, true);
      if (box != null)
      {
        points.Add(box.BoxMin);
        points.Add(box.BoxMax);
      }
    }

    // With no boxes, a default BoundingBox is returned.
    if (points.IsNotUsable())
    {
      return new BoundingBox();
    }

    // The min and max corners of all boxes are merged into one enclosing box.
    devDept.Geometry.Utility.BoundingBox(points, out var min, out var max);
    return new BoundingBox(min, max);
  }
}
