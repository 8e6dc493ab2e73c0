/*
 * Builds 2D manufacturing output from the 3D case model held by IEyeShotModeler. The panels are
 * cut through the XY plane to get outline and cut-out paths, and drilling circles from the
 * hardware are added to them. Each public call rebuilds the layers, the hardware list, the panel
 * list and the contour map, in that order, and then works on one shared offscreen Design.
 * SetDxfReportSnapshots renders one image per panel plus an unfolded-cube image. ExportToDxfFile
 * lays out the unfolded cube and writes it as a DXF file in the configured units.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;
using Size = System.Drawing.Size;
using String = System.String;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Dxf;

/// <summary>
/// All work goes through one reused _document and shared lists that each public call clears and
/// refills, so results never carry over from one call to the next.
/// </summary>
public class DxfGenerationService : IDxfGenerationService
{
	private readonly IEyeShotModeler _eyeShotModeler;
	private readonly DxfGenerationSettings _dxfSettings;
	private readonly GeneralSettings _generalSettings;
	private UnitSystem _unitSystem => _generalSettings.UnitSystem;
	/// <summary>
	/// Matches the document size set in the constructor; CreateAllPanelSnapshot uses it to work out
	/// the shared zoom.
	/// </summary>
	private Size _defaultSnapshotSize = new Size( 965, 825 );
	/// <summary>
	/// Maps each panel to its section paths followed by its drilling circles; filled by
	/// CreateAllPanelContours and read by both snapshot and cube layout.
	/// </summary>
	private readonly Dictionary<BlockReference, List<Entity>> _panelContours = [];
	private readonly Design _document = new();
	/// <summary>
	/// Captured on the constructing thread; both public methods marshal their work back to it with
	/// Send, so the service must be built on a thread that has a SynchronizationContext.
	/// </summary>
	private readonly SynchronizationContext? _syncRoot = SynchronizationContext.Current;
	private readonly DxfLayers _dxfLayers = [];
	private List<ModelHardware> _modelHardware = [];
	private List<BlockReference> _modelPanels = [];
	private readonly double _deg180ToRad = Utility.DegToRad( 180 );

	public DxfGenerationService( IEyeShotModeler eyeShotModeler, IEnumerable<ISettings> settings )
	{
		_eyeShotModeler = eyeShotModeler;
		
		// setup document, mainly just to setup viewports
		_document.Size = new Size( 965, 825 );
		_document.InitializeViewports();
		// Two quaternion rotations are combined into the camera orientation used for rendered
		// snapshots.
		_document.ActiveViewport.Camera.Rotation = new Quaternion( Vector3D.AxisZ, 90 ) * new Quaternion( Vector3D.AxisY, 90 );
		_document.ActiveViewport.DisplayMode = displayType.Rendered;
		_document.CreateControl();

		_dxfSettings = settings.GetByTypeOrDefault<DxfGenerationSettings>();
		_dxfLayers = _dxfSettings.DxfLayers;
		_generalSettings = settings.GetByTypeOrDefault<GeneralSettings>();
	}

	public void SetDxfReportSnapshots( DxfReportSnapshotCommandArgs args )
	{
		// Send blocks until the delegate has run on the captured context, so args is filled in
		// when this method returns.
		_syncRoot!.Send( a =>
		{
			// 0. Initialize
			InitializeLayers( Color.Black ); // cube/report snapshots are always black in dxf
			// Each call re-reads the model, so snapshots always reflect the current state of
			// IEyeShotModeler.
			InitializeDxfEntities();
		
			// 1. Create all panel snapshots
			CreateDxfSnapshotsInternal( args );
		}, args );
	}
	
	public void ExportToDxfFile( String fileLocation )
	{
		// Send runs the delegate on another context, so an exception is caught there, stored here
		// and rethrown on the caller's thread once Send has returned.
		Exception? capturedException = null;
		
		_syncRoot!.Send( _ =>
		{
			try
			{
				// 0. Initialize
				InitializeLayers();
				InitializeDxfEntities();

				// 1. Create and export the unfolded cube
				DrawUnfoldedCube();
				// DrawUnfoldedCube also renders an image and adds label texts; here the image is
				// discarded and WriteDxf strips the texts before writing.
				WriteDxf( fileLocation );
			}
			catch ( Exception ex )
			{
				capturedException = ex;
			}
		}, null);
		
		if ( capturedException is not null )
			throw capturedException;
	}

	private void CreateDxfSnapshotsInternal( DxfReportSnapshotCommandArgs args )
	{
		// Panel snapshots must be made first: DrawUnfoldedCube clears _document and refills it
		// with the cube layout.
		args.PanelSnapshots = CreateAllPanelSnapshot();
		args.FoldedCube = DrawUnfoldedCube();
	}

	private void InitializeDxfEntities()
	{
		// create model variables
		InitializeModelHardwareList();
		// Order matters: contour creation needs _modelHardware for toolshape matching and
		// drillings, and needs _modelPanels for the panel loop.
		InitializeModelPanels();
		CreateAllPanelContours();
	}

    /// <summary>
    /// Layers are rebuilt from settings on every run; a non-null colorOverride replaces each
    /// configured layer colour, which is how report snapshots end up black.
    /// </summary>
    private void InitializeLayers( Color? colorOverride = null )
    {
        // clear and add layers
        _document.Layers.Clear();
        foreach (var dxfLayer in _dxfSettings.DxfLayers)
            _document.Layers.AddOrReplace(new Layer(dxfLayer.Name, colorOverride ?? dxfLayer.Color));
    }
	
	private void InitializeModelHardwareList()
	{
		// Replaced, not cleared, so a list built by an earlier run is never changed.
		_modelHardware = [];

		// find all hardware (anything that has a toolshape or may have drillings)
		List<BlockReference> hardware = _eyeShotModeler.ModelEntities
		                                               .Where( x => x.CaseComponent().HasToolShape | HasDrillings( x ) )
		                                               .Cast<BlockReference>()
		                                               .ToList();

		// For each component, its block is exploded, the TOOLSHAPE entity is taken if present, and
		// DRILLING-layer entities are collected only if HasDrillings allows it.
		foreach ( BlockReference component in hardware )
		{
			// get all entities of the component
			Entity[] entities = component.ExplodeDeep( _eyeShotModeler.ModelBlocks, false );
			
			// the toolshape is named 'TOOLSHAPE'
			Entity? toolshape = entities.FirstOrDefault( x => x.LayerName.Equals( "TOOLSHAPE" ) );

			// all drillings are directly on layer almost 'DRILLING'
			List<Entity> drillings = HasDrillings( component ) ? [..entities.ByLayerName( "DRILLING" )] : [];

			// add model hardware
			_modelHardware.Add( new ModelHardware( component, drillings, toolshape ) );
		}
	}

	private bool HasDrillings( Entity hardware )
	{
		// execute drillings from settings equals false, means we don't care about drillings
		if ( !_dxfSettings.ExecuteDrillings | hardware.CaseComponent().Drillings.IsNotUsable() )
			return false;

		// drillings from settings is true, check whether component has custom setting and if it is custom true
		return hardware.CaseComponent().CustomExecuteDrillings.HasValue
			? hardware.CaseComponent().CustomExecuteDrillings!.Value
			: hardware.CaseComponent().DefaultExecuteDrillings;
	}

    private void InitializeModelPanels( CaseView view = CaseView.Unspecified )
    {
        _modelPanels = [];
        // Candidates are all panel-category entities in the model, taken as block references.
        _modelPanels.AddRange( _eyeShotModeler.ModelEntities.ByCategory( ComponentCategory.Panel ).Cast<BlockReference>() );

        if ( view != CaseView.Unspecified )
            _modelPanels.Reduce( x => x.ViewOrientation() != view );

        // HasBooleanResult looks for an id ending in "|BOOLEAN_RESULT" among the panels just
        // loaded, so this filter must run after AddRange.
        _modelPanels.Reduce( x => IsOriginalPanel( x.Id() ) && HasBooleanResult( x.Id() ) );
    }
	
	private void CreateAllPanelContours()
	{
		// A panel whose contour or drilling step throws gets no entry or only a partial one, and
		// the loop continues with the next panel.
		_panelContours.Clear();
		
		foreach ( BlockReference panel in _modelPanels )
		{
			try
			{
				_panelContours.Add( panel, new List<Entity>( CreatePanelContours( panel ) ) );
				_panelContours[ panel ].AddRange( GetPanelDrillingEntities( panel ) );
			}
			catch ( Exception )
			{
			}
		}
	}

	private bool HasBooleanResult( string panelId )
	{
		return _modelPanels.Any( x => x.Id() == panelId + "|BOOLEAN_RESULT" );
	}
	
	private static bool IsOriginalPanel( string panelId )
	{
		return !panelId.Contains( "BOOLEAN_RESULT" );
	}
	
	private List<LinearPath> CreatePanelContours( BlockReference panel )
	{
		List<LinearPath> contours = [];
		// Only the first entity of the panel block is used; if it is not a Brep, the panel gets no
		// contours.
		Brep? panelBody = panel.GetEntities( _eyeShotModeler.ModelBlocks ).First() as Brep;

		if ( panelBody is null )
			return contours;
		
		// A section curve that is not a CompositeCurve fails this cast outside the inner try, so
		// the exception reaches CreateAllPanelContours and the whole panel is dropped.
		foreach ( ICurve contour in panelBody.Section( Plane.XY ) )
		{
			CompositeCurve contourAsComposite = (CompositeCurve)contour;
			contourAsComposite.Regen( 1.0 );
			
			LinearPath? contourAsPath = contourAsComposite.ConvertToLinearPath( 0, 0 );
			
			// ReSharper disable once ConvertIfStatementToNullCoalescingExpression
			if ( contourAsPath is null )
				continue;

			contourAsPath.Regen( 1.0 );
			
			try
			{
				// An outline goes to the routing layer and gets a reference letter from the number
				// of panels stored so far: 0 gives 'A', 1 gives 'B'. Any other closed path is an
				// inner cut-out.
				if ( IsContourPanelOutline( contourAsPath, panelBody ) )
				{
					SetContourLayerProperties( contourAsPath, DxfLayerType.Routing, panel );
					contourAsPath.EntityData = $"{(char)( _panelContours.Count + 65 )}";
				}
				else
				{
					// The cut-out centre is moved into model space by the panel transformation so
					// it can be compared with the toolshape bounding boxes. If no toolshape
					// contains it, the path keeps its current layer.
					Point3D centerPoint = (Point3D)contourAsPath.Center( true ).Clone();
					centerPoint.TransformBy( panel.Transformation );
					ModelHardware? component = FindModelHardwareByContourCenterPoint( centerPoint );

					if ( component is not null )
						SetContourLayerProperties( contourAsPath, DxfLayerType.ToolShape, component.Hardware );
				}
			}
			catch ( Exception )
			{
				// Only this contour is skipped; the panel's other contours are still collected.
				continue;
			}
					
			contours.Add( contourAsPath );
		}
		
		return contours;
	}

	/// <summary>
	/// Outline test by bounding box with a tolerance of 0.1: for a 600 x 400 panel body, a 599.95 x
	/// 400 path counts, a 599.8 x 400 path does not.
	/// </summary>
	private static bool IsContourPanelOutline( LinearPath contour, Entity panel )
	{
		return contour.BoxSize.X.AlmostEqualTo( panel.BoxSize.X, 0.1 ) && 
		       contour.BoxSize.Y.AlmostEqualTo( panel.BoxSize.Y, 0.1 );
	}
	
	private ModelHardware? FindModelHardwareByContourCenterPoint( Point3D centerPoint ) 
	{
		// The first hardware whose toolshape box contains the point wins, so overlapping toolshape
		// boxes are resolved by list order.
		return _modelHardware.Where( x => x.Toolshape is not null )
		                     .FirstOrDefault( hardware => Utility.IsPointInside( centerPoint, hardware.Toolshape!.BoxMin, hardware.Toolshape!.BoxMax ) );
	}

	private Entity SetContourLayerProperties( Entity contour, DxfLayerType layerType, BlockReference component )
	{
		DxfLayer layer = GetLayerByType( layerType, component );
		contour.LayerName = layer.Name;
		contour.Color = layer.Color;
		return contour;
	}

	/// <summary>
	/// A component's custom layer id is tried first; otherwise the system layer whose name matches
	/// the configured default name, or the bare type name if none is configured. First throws if no
	/// such system layer exists.
	/// </summary>
	private DxfLayer GetLayerByType( DxfLayerType layerType, BlockReference component )
	{
		string customLayerId = String.Empty;
		string defaultLayerName = String.Empty;
		
		switch ( layerType )
		{
			case DxfLayerType.Routing:
				customLayerId = component.CaseComponent().CustomRoutingLayer;
				defaultLayerName = _dxfLayers.GetByDefaultSystemLayerName( "ROUTING" )?.Name ?? "ROUTING";
				break;
			case DxfLayerType.Drilling:
				customLayerId = component.CaseComponent().CustomDrillingLayer;
				defaultLayerName = _dxfLayers.GetByDefaultSystemLayerName( "DRILLING" )?.Name ?? "DRILLING";
				break;
			case DxfLayerType.ToolShape:
				customLayerId = component.CaseComponent().CustomToolShapeLayer;
				defaultLayerName = _dxfLayers.GetByDefaultSystemLayerName( "TOOLSHAPE" )?.Name ?? "TOOLSHAPE";
				break;
		}
		
		return _dxfLayers.FirstOrDefault( x => x.Id.Equals( customLayerId ) ) ??
		       _dxfLayers.First( x => x is SystemDxfLayer && x.Name == defaultLayerName );
	}

	private List<Circle> GetPanelDrillingEntities( BlockReference panel )
	{
		List<Circle> drillings = [];

		// Every usable drilling of every hardware item is tested against each panel, so one
		// drilling can end up on several panels whose boxes it overlaps.
		foreach ( ModelHardware hardware in _modelHardware.Where( x => x.Drillings.IsUsable() ) )
		{
			foreach ( Entity drilling in hardware.Drillings! )
			{
				// Regenerated so BoxMin/BoxMax are current before the overlap test.
				drilling.Regen( 0 );
				
				if ( Utility.DoOverlap( panel.BoxMin, panel.BoxMax, drilling.BoxMin, drilling.BoxMax ) )
				{
					// The centre is projected to 2D for the panel's view orientation and then
					// shifted by the panel's 2D centre. EntityData must hold a Drilling; a
					// diameter of 8 gives a circle of radius 4.
					Point2D drillingPos = ( drilling.Center( true )).ToPoint2D( panel.ViewOrientation() );
					Double drillingDiameter = ((Drilling)drilling.EntityData!).Diameter;
					drillingPos -= panel.Center2D();
					
					var c = new Circle( Plane.XY, drillingPos, drillingDiameter * 0.5 );
					SetContourLayerProperties( c, DxfLayerType.Drilling, hardware.Hardware );
					drillings.Add( c );
				}
			}
		}

		return drillings;
	}

	private List<PanelSnapshot> CreateAllPanelSnapshot()
	{
		List<PanelSnapshot> snapshots = [];

		if ( _panelContours.Count == 0 )
			return snapshots;
		
		// set 2d only for effective zoom level calculation
		SetOptimalZoomLevel( _panelContours.Values.Select( x => x.ToList() ).ToList(), _defaultSnapshotSize );

		foreach ( (BlockReference panel, List<Entity> contours) in _panelContours )
		{
			_document.Entities.Clear();
			_document.Entities.AddRange( contours );

			// create snapshot
			var dxfTitle = (panel.Name().Split( '|' ).FirstOrDefault());
			// The reference is the letter stored on the outline path; panels without one get a
			// null reference.
			var dxfRef = contours.FirstOrDefault( x => x.EntityData is not null )?.EntityData?.ToString();
			var imgAsByte = CreateImageAsByteArray( _document );
			
			if ( imgAsByte is not null )
			{
				snapshots.Add( new PanelSnapshot
				{
					Title = dxfTitle, 
					Reference = dxfRef, 
					Snapshot = imgAsByte, 
					Size = new MILAVEX.CaseDesigner.Models.Size
					{
						X = panel.CaseComponent().Size.X,
						Y = panel.CaseComponent().Size.Y,
						Z = panel.CaseComponent().Size.Z
					}
				} );
			}
		}

		List<PanelSnapshot> orderedSnapshotList = [];
		// Ordering by reference puts snapshots in letter order A, B, C rather than dictionary
		// order.
		orderedSnapshotList.AddRange( snapshots.OrderBy( x => x.Reference ) );
		snapshots = orderedSnapshotList;
		
		return snapshots;
	}
	
	private void SetOptimalZoomLevel( List<List<Entity>> panelPaths, Size viewBoxSize )
	{
		if ( panelPaths.IsNotUsable() )
			return;
		
		// The fit factor is the smaller of the width and height ratios: a 1930 x 500 box in a 965
		// x 825 view gives min(0.5, 1.65) = 0.5.
		Double CalculateZoomFactor( BoundingBox boundingBox )
		{
			var zoomFactorWidth = viewBoxSize.Width / boundingBox.Size.X;
			var zoomFactorHeight = viewBoxSize.Height / boundingBox.Size.Y;
			return Math.Min( zoomFactorWidth, zoomFactorHeight );
		}
		
		var largestPath = panelPaths.First();
		var maxZoomFactor = Double.MaxValue;

		// The smallest factor marks the panel that needs the most room; fitting to it with a
		// margin of 20 leaves every smaller panel inside the view at the same zoom.
		foreach ( List<Entity> path in panelPaths )
		{
			var zoomFactor = CalculateZoomFactor( path.BoundingBox() );
			if ( zoomFactor < maxZoomFactor )
			{
				maxZoomFactor = zoomFactor;
				largestPath = path;
			}
		}

		_document.ZoomFit( largestPath, false, 20 );
	}

	private Byte[]? DrawUnfoldedCube()
	{
		// Views are placed in this order, each relative to what is already drawn. Front comes
		// first, while the document is empty, so it gets no offset and becomes the centre of the
		// layout.
		_document.Entities.Clear();

		// FRONT
		DrawUnfoldedCubeView( CaseView.Front );
		
		// left
		DrawUnfoldedCubeView( CaseView.Left );
		
		// right
		DrawUnfoldedCubeView( CaseView.Right );
		
		// BOTTOM
		DrawUnfoldedCubeView( CaseView.Bottom );

		// TOP
		DrawUnfoldedCubeView( CaseView.Top );
		
		// BACK
		DrawUnfoldedCubeView( CaseView.Back );
		
		// center on cube and set origin at lower left corner
		var boundingBoxCube = _document.Entities.BoundingBox();
		// The vector points from the cube's centre to the origin, so the translation centres the
		// whole layout on the origin.
		var moveTo = new Vector2D( new Point2D( boundingBoxCube.Center().X, boundingBoxCube.Center().Y ), Point2D.Origin );
		_document.Entities.Translate( moveTo.X, moveTo.Y, 0 );
		
		// For a Front export view the whole layout is turned 180 degrees about Y.
		if ( _dxfSettings.DxfExportView == DxfExportView.Front )
			_document.Entities.Rotate( Utility.DegToRad( 180 ), Vector3D.AxisY );

		_document.Entities.Regen( null );

		// show text above corresponding individual view component
		CreateAnnotationLabelsForPanels( boundingBoxCube.Size );
		
		// Labels are added after the final move and rotation so they sit at the placed path
		// centres.
		_document.ActiveViewport.Camera.ProjectionMode = projectionType.Perspective;
		_document.ZoomFit();
		
		// return image as byte array
		return CreateImageAsByteArray( _document );
	}

	private void DrawUnfoldedCubeView( CaseView viewOrientation )
	{
		// Definieren einer Transformation, basierend auf der Ausrichtung des Panels, um sicherzustellen, dass die Elemente korrekt ausgerichtet sind
		Transformation? transform = null;

		// Each orientation gets its own rotation so the panel paths lie flat in the unfolded
		// layout; an orientation not listed leaves the transform null and uses the position offset
		// only.
		switch ( viewOrientation )
		{
			case CaseView.Front:
				// vorderseite
				transform = Transformation.CreateRotation( _deg180ToRad, Vector3D.AxisY );
				transform *= Transformation.CreateRotation( _deg180ToRad, Vector3D.AxisZ );
				break;
			case CaseView.Right:
				// rechts
				transform = Transformation.CreateRotation( _deg180ToRad, Vector3D.AxisY );
				transform *= Transformation.CreateRotation( Utility.DegToRad( 90 ), Vector3D.AxisZ );
				break;
			case CaseView.Left:
				// links
				transform = Transformation.CreateRotation( _deg180ToRad, Vector3D.AxisY );
				transform *= Transformation.CreateRotation( Utility.DegToRad( 270 ), Vector3D.AxisZ );
				break;
			case CaseView.Bottom:
				// unten
				transform = Transformation.CreateRotation( _deg180ToRad, Vector3D.AxisX );
				break;
			case CaseView.Top:
				// oben
				transform = Transformation.CreateRotation( _deg180ToRad, Vector3D.AxisY );
				break;
			case CaseView.Back:
				// rückseite
				transform = Transformation.CreateRotation( _deg180ToRad, Vector3D.AxisY );
				break;
		}
		
		// Clones are laid out, so the stored contours stay untouched for later snapshots or
		// exports.
		var layout = new EntityList();
		
		// get all drilled panel contours
		IEnumerable<KeyValuePair<BlockReference, List<Entity>>> panelPaths = _panelContours.Where( x => x.Key.ViewOrientation() == viewOrientation );
		foreach ( var (panel, contours) in panelPaths )
		{
			// copy drilled panel contours
			foreach ( Entity contour in contours.Select( c => c.Clone() as Entity )! )
			{
				// seems, components have an offset, apply it to the transformation
				var translation = Transformation.CreateTranslation( panel.CaseComponent().Position.X, panel.CaseComponent().Position.Y, 0 );
				// The panel's X/Y position offset is always applied, combined with the view
				// rotation when there is one.
				var transformation = transform == null ? translation : transform * translation;
				
				
				// we might modify the existing outline, but don't do that actually
				contour.Regen( 0 );
				contour.TransformBy( transformation );
				
				layout.Add( contour );
			}
		}

		// Skipped for the first view drawn, which stays where its transforms put it.
		if ( _document.Entities.Any() )
		{
			// normalize views
			var dxfEntitiesBb = layout.BoundingBox();
			// Centring the view at the origin first makes the offsets below depend only on half
			// its size and the current cube edges.
			var dxfEntitiesCenter = Point3D.MidPoint( dxfEntitiesBb.BoxMin, dxfEntitiesBb.BoxMax );
			layout.Translate( dxfEntitiesCenter.AsVector * -1 );

			// include space between the view
			var cubeBoundingBox = _document.Entities.BoundingBox();
			// Each view is shifted past the current cube edge with a 10 unit gap. Back is offset
			// from the cube's right edge, beside the right view.
			Vector3D translationVector = viewOrientation switch
			{
				CaseView.Left   => new Vector3D( -dxfEntitiesBb.Size.X * 0.5 + cubeBoundingBox.BoxMin.X - 10, 0 ),
				CaseView.Right  => new Vector3D( dxfEntitiesBb.Size.X * 0.5  + cubeBoundingBox.BoxMax.X + 10, 0 ),
				CaseView.Bottom => new Vector3D( 0,                          -dxfEntitiesBb.Size.Y * 0.5 + cubeBoundingBox.BoxMin.Y - 10 ),
				CaseView.Top    => new Vector3D( 0,                          dxfEntitiesBb.Size.Y * 0.5 + cubeBoundingBox.BoxMax.Y + 10 ),
				CaseView.Back   => new Vector3D( dxfEntitiesBb.Size.X * 0.5  + cubeBoundingBox.BoxMax.X + 10, 0 ),
				_               => new Vector3D( 0, 0 )
			};
			
			// Because Back is placed after Right, using the cube's right edge puts it past the
			// right view with another 10-unit gap.
			layout.Translate( translationVector );
		}
		
		// add to document
		_document.Entities.AddRange( layout );
	}

	private void CreateAnnotationLabelsForPanels( Size3D size )
	{
		var linearPaths = new List<Entity>();
		// Only paths with EntityData get labels; in the flow shown, those are the panel outlines
		// carrying reference letters.
		linearPaths.AddRange( _document.Entities.Where( x => x is LinearPath && x.EntityData is not null ) );

		foreach ( var path in linearPaths.Cast<LinearPath>() )
		{
			path.Regen( 0 );
			var center = new Point2D( path.Center( true ).X, path.Center( true ).Y );
			// Text height is 1.6% of the cube's largest extent, so a 2000-wide layout gets 32-unit
			// labels.
			var text = new Text( Plane.XY, center, $"{path.EntityData}", size.Max * 0.016, Text.alignmentType.MiddleCenter );
			_document.Entities.Add( text );
		}
	}

	private static Byte[] CreateImageAsByteArray( Design _document )
	{
		var renderImage = _document.RenderToBitmap( 4.0f, 7.0f, false, true );
		return renderImage.ToByteArray();
	}

	private void WriteDxf( String fileLocation )
	{
		// remove texts from entities
		_document.Entities.RemoveAll( x => x is Text );

		// set unit system
		linearUnitsType unitSystem = _unitSystem == UnitSystem.Metric ? linearUnitsType.Millimeters : linearUnitsType.Inches;
		
		// recalculate scale, only if units different
		if ( unitSystem == linearUnitsType.Inches )
		{
			// The geometry is taken as millimetres; for imperial output it is scaled by the
			// millimetre-to-inch factor, so 254 mm becomes 10 in.
			var factor = Utility.GetLinearUnitsConversionFactor( linearUnitsType.Millimeters, linearUnitsType.Inches );
			_document.Entities.Scale( factor );
		}
		
		// all in black and white
		var dxfConfig = new WriteAutodeskParams( _document.Document ) { AciColors = true };
		dxfConfig.Viewport = _document.ActiveViewport;
		dxfConfig.Units = unitSystem;

		var dxfWriter = new WriteAutodesk( dxfConfig, fileLocation );
		dxfWriter.DoWork();
	}
}
