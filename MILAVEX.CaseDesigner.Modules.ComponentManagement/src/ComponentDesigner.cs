/*
 * An Eyeshot design control that sets its selection highlight colors in the constructor and, once
 * Loaded, fixes rotation about the origin, uses centered zoom and applies the ProjectionMode
 * dependency property to the active camera. Later changes to ProjectionMode go straight to the
 * camera through the property-changed callback, which redraws the view and refits it when the
 * control is loaded.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core.EyeShot;
using System;
using System.Windows;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement;

public class ComponentDesigner : Design
{
   public ComponentDesigner()
   {
      Selection.ColorDynamic = System.Drawing.Color.FromArgb(80, System.Drawing.Color.DodgerBlue);
      Selection.HaloInnerColor = System.Drawing.Color.FromArgb(200, System.Drawing.Color.Cyan);
      Selection.HaloOuterColor = System.Drawing.Color.FromArgb(60, System.Drawing.Color.DodgerBlue);
      Selection.HaloWidthPolygons = 4;
      Selection.HaloWidthWires = 2;

      // Viewport and camera setup waits for Loaded, because the constructor runs before the
      // control has a usable camera.
      Loaded += OnLoadedHandler;
      Layers.CreateDefaultLayers();
      LineTypes.CreateDefaultLineTypes();

   }

   private void OnLoadedHandler(object sender, EventArgs e)
   {
      Viewports[0].Rotate.RotationCenter = rotationCenterType.Point;
      Viewports[0].Rotate.Center = Point3D.Origin;
      Viewports[0].Zoom.ZoomStyle = zoomStyleType.Center;

      // Apply the bound projection, which may have arrived before the camera existed.
      ActiveViewport.Camera.ProjectionMode = ProjectionMode;

      this.AttachDesignerService();
   }

   public projectionType ProjectionMode
   {
      get => (projectionType)GetValue(ProjectionModeProperty);
      set => SetValue(ProjectionModeProperty, value);
   }

   /// <summary>
   /// The default is Orthographic; the change callback never fires for a designer left at the
   /// default, so only the Loaded handler puts Orthographic on the camera.
   /// </summary>
   public static readonly DependencyProperty ProjectionModeProperty =
       DependencyProperty.Register(
           nameof(ProjectionMode),
           typeof(projectionType),
           typeof(ComponentDesigner),
           new FrameworkPropertyMetadata(
               projectionType.Orthographic,
               OnProjectionModeChanged));


   private static void OnProjectionModeChanged(
      DependencyObject d,
      DependencyPropertyChangedEventArgs e)
   {
      // An unchanged value needs no camera update or redraw.
      if ((projectionType)e.OldValue == (projectionType)e.NewValue)
         return;

      if (d is not ComponentDesigner designer)
         return;

      // Eyeshot may not be ready yet during early binding/init.
      try
      {
         // Any exception while reading the camera counts as not ready, and the change is left for
         // the Loaded handler to apply.
         if (designer.ActiveViewport?.Camera == null)
            return;
      }
      catch
      {
         return;
      }

      // Invalidate is needed so the new projection is drawn at once rather than on the next
      // repaint.
      designer.ActiveViewport.Camera.ProjectionMode = (projectionType)e.NewValue;
      designer.Invalidate();

      // ZoomFit runs only after load, since fitting before the control is laid out has nothing to
      // fit.
      if (designer.IsLoaded)
      {
         designer.ZoomFit();
      }
   }
}
