/*
 * Places castor boards on case panels in the Eyeshot model, adds wheel placeholders to them, keeps
 * stripe boards spaced across their panel, and rebuilds boards together with their castors after a
 * size change or a rotation. AddInternalAsync picks one of three builders by subcategory (stripe,
 * full board or mounting plates). Each builder sizes its board from GetCastorBoardBoundingBox and
 * asks the castor service for placeholders. After that, selection, the "AnyCastorBoardPlaced"
 * document parameter and placeholder visibility are refreshed. A rebuild runs in four steps:
 * StoreCastorBoards snapshots each board's castors in position order, the boards are removed and
 * re-added, and RestoreStripes maps the snapshot onto the new boards by index. Pick-state and view
 * events call SetSelectables, which decides what the user may click on the wheels page.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using MILAVEX.CaseDesigner.Core.EyeShot;
using AsyncAwaitBestPractices;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

/// <summary>
/// Keeps no board state of its own: every query reads the current modeler entities, so results
/// always reflect the model at the moment of the call.
/// </summary>
public class CastorBoardService : EntityInteractableBase, ICastorBoardService, IPickStateAware
{
    /// <summary>
    /// Cap on stripes per panel, checked in AddCastorBoardStripeAsync;
    /// CanAddCastorBoardStripeOnPanel and MaxAmountCastorBoardsPlaced use the same limit as a
    /// literal 3.
    /// </summary>
    private const int MaxNumberCastorBoardStripes = 3;
    /// <summary>
    /// Minimum size of the usable area, in model units, for the middle-row placeholders of a full
    /// board; smaller sides get only the corner placeholders and placeholder D.
    /// </summary>
    private const double MiddleRowWheelsMinSize = 350;

    private readonly ICastorService _castorService;
    private readonly IPickStateService _pickStateService;
    private readonly INavigationService _navigationService;
    private readonly EyeShotRendererService _eyeShotRendererService;
    private readonly IEyeShotModelerService _eyeshotModelerService;
    private readonly IEyeShotRendererInfoService _rendererStateService;
    private readonly IDocumentManagerService _documentManagerService;
    private readonly CastorSettings _castorSettings;

    public CastorBoardService(
        IEyeShotModelerService eyeshotModelerService,
        ICaseComponentService caseComponentService,
        ICastorService castorService,
        IEyeShotRendererInfoService eyeShotRendererStateService,
        IDocumentManagerService documentManagerService,
        IPickStateService pickStateService,
        INavigationService navigationService,
        EyeShotRendererService eyeShotRendererService,
        IEnumerable<ISettings> settings) : base(caseComponentService)
    {
        _eyeshotModelerService = eyeshotModelerService;
        _castorService = castorService;
        _rendererStateService = eyeShotRendererStateService;
        _documentManagerService = documentManagerService;
        _pickStateService = pickStateService;
        _navigationService = navigationService;
        _eyeShotRendererService = eyeShotRendererService;

        // Subscribed for the service's lifetime so selection follows changes in which views are
        // shown.
        _eyeShotRendererService.VisibleViewOrientationsChanged += EyeShotRendererService_VisibleViewOrientationsChanged;

        _castorSettings = settings.GetByTypeOrDefault<CastorSettings>();

        // Runs after every field is assigned, so the pick-state handlers never see unset services.
        ConfigurePickstate();
    }

    /// <summary>
    /// Distance from a stripe's end to its end placeholders; a stripe also needs a length above
    /// five times this value to get a center placeholder.
    /// </summary>
    private double CastorOnCastorBoardSideOffset => _castorSettings.CastorOnCastorBoardSideOffset;

    /// <summary>
    /// Margin between the edge of the usable area and the outer stripes, used both in the space
    /// checks and in the stripe center points.
    /// </summary>
    private double StripeCastorBoardSideOffset => _castorSettings.StripeCastorBoardSideOffset;

    private double StripeCastorBoardWidth => _castorSettings.StripeCastorBoardWidth;

    /// <summary>
    /// Acts only on the wheels page, so selection set by other pages is left alone.
    /// </summary>
    private void EyeShotRendererService_VisibleViewOrientationsChanged(object sender, VisibleViewOrientationsChangedEventArgs e)
    {
        if (_navigationService.CurrentNavigationItemId == NavigationIds.NavWheels)
        {
            SetSelectables();
        }
    }

    /// <summary>
    /// Only the first castor board found is looked at; with no boards in the model the result is
    /// CaseView.None.
    /// </summary>
    public CaseView ViewWithCastorBoards
    {
        get
        {
            var castorBoard = CurrentCastorBoards().FirstOrDefault();
            if (castorBoard is null)
            {
                return CaseView.None;
            }

            return castorBoard.ViewOrientation();
        }
    }

    /// <summary>
    /// 2D bounding box of every panel in the given view; None falls back to the renderer's current
    /// view. GetCastorBoardBoundingBox uses it as the starting usable area.
    /// </summary>
    private RectangleBoundingBox ViewBoundingBox(CaseView view = CaseView.None)
    {        
        return ModelerEntities
            .ByCategory(ComponentCategory.Panel, true)
            .ToEntityList()
            .Bounding2D(view == CaseView.None ? _rendererStateService.CurrentViewOrientation : view);

    }

    /// <summary>
    /// Registers this service for the CastorBoards category.
    /// </summary>
    protected override void ConfigureAffectedCategories(List<ComponentCategory> affectedCategories)
    {
        affectedCategories.Add(ComponentCategory.CastorBoards);
    }

    /// <summary>
    /// With None it returns every castor board in the model; with a subcategory it returns entities
    /// of that subcategory on any parent.
    /// </summary>
    private List<Entity> CurrentCastorBoards(ComponentSubCategory c = ComponentSubCategory.None)
    {
        if(!c.Equals(ComponentSubCategory.None))
        {
            return ModelerEntities.BySubCategory(c).ToList();
        }

        return ModelerEntities.ByCategory(ComponentCategory.CastorBoards, true).ToList();
    }

    /// <summary>
    /// Returns every castor board on one panel whatever its subcategory; SetSelectables keeps one
    /// board type per panel, so this count normally equals the count of that type.
    /// </summary>
    private List<Entity> GetCastorBoardsByParent(string parentId)
    {
        return ModelerEntities.ByCategory(ComponentCategory.CastorBoards, true)
            .ByParent(parentId)
            .ToList();
    }

    /// <summary>
    /// Same as GetCastorBoardsByParent, with an optional filter on one subcategory applied before
    /// the parent filter.
    /// </summary>
    private List<Entity> ParentCastorBoards(string parentId, ComponentSubCategory c = ComponentSubCategory.None)
    {
        return 
            (c.Equals(ComponentSubCategory.None) ? 
                ModelerEntities.ByCategory(ComponentCategory.CastorBoards, true).ToList() :                
                ModelerEntities.BySubCategory(c).ToList())
            .ByParent(parentId)
            .ToList();
    }

    /// <summary>
    /// The parent must be a BlockReference, or nothing is added and nothing is refreshed. The view
    /// orientation comes from the parent's component, so the board lies on the panel's face.
    /// </summary>
    protected override async Task<Entity> AddInternalAsync(CaseComponent caseComponent, string parentId, Point2D insertionPointOnParent)
    {
        var parentEntity = ModelerEntities.GetEntityById(parentId) as BlockReference;
        if (parentEntity is null)
        {
            return null;
        }

        var entityArgs = new AddEntityArgs
        {
            ComponentId = caseComponent.ComponentId,
            ParentReference = parentId,
            ViewOrientation = parentEntity.CaseComponent().CaseView,
        };

        Entity castorBoard = null;
        // An unknown subcategory leaves castorBoard null, but the refresh steps below still run.
        switch (caseComponent.SubCategoryType)
        {
            case ComponentSubCategory.CastorBoardStripe:
                castorBoard = await AddCastorBoardStripeAsync(entityArgs);
                // The new stripe was added without an insertion point, so repositioning moves it
                // into a free slot and re-spaces the existing stripes.
                RepositionCastorBoardStripes(parentId);
                break;

            case ComponentSubCategory.CastorBoardFull:
                castorBoard = await AddFullCastorBoardAsync(entityArgs);
                break;

            case ComponentSubCategory.CastorBoardMountingPlate:
                castorBoard = await AddAllCastorMountingPlates(entityArgs);
                break;
        }

        // Placeholders are hidden again after each add; they are only shown while a castor is
        // being placed.
        SetSelectables();
        await SetAnyCastorBoardPlacedParameter();
        _castorService.SetCastorPlaceHoldersVisibility(false);
        _eyeshotModelerService.RefreshRenderer();

        return castorBoard;
    }

    protected override async Task<bool> RemoveInternalAsync(Entity entity)
    {
        // Mounting plates are placed as a set of four, so removing one removes every plate on the
        // same panel.
        if (entity.SubCategory().Equals(ComponentSubCategory.CastorBoardMountingPlate))
        {
            //All mounting plates are queried and deleted.
            var selectedParent = entity.ParentReference();
            var allMountingPlates = ModelerEntities.BySubCategory(ComponentSubCategory.CastorBoardMountingPlate);
            var plates = allMountingPlates.ByParent(selectedParent).Select(x => x.Id()).ToList();
            _eyeshotModelerService.RemoveEntities(plates);
        }
        else
        {
            _eyeshotModelerService.RemoveEntity(entity.Id());
        }

        // Re-spaces the stripes that remain. Example: removing an outer stripe of three leaves the
        // center stripe off the two-stripe slots, so it is moved to a free outer slot. For other
        // subcategories no stripes are found and nothing moves.
        RepositionCastorBoardStripes(entity.ParentReference());

        await SetAnyCastorBoardPlacedParameter();

        return true;
    }

    protected override async Task<bool> RotateInternalAsync(Entity entity, double angle)
    {
        // Rotation rebuilds every board on the panel with the extra angle instead of turning one
        // entity, so stripes are laid out again and their castors are re-attached.
        await RecreateStoredCastorBoards(entity.ParentReference(), angle);

        SetSelectables();

        return true;
    }

    protected override async Task<Entity> ExchangeInternalAsync(Entity entity, string newCode)
    {
        // Adds the new code through the base AddAsync; the entity passed in is not used in this
        // method.
        return await AddAsync(newCode);
    }

    /// <summary>
    /// Returns null without adding anything when the parent is missing, the panel already holds
    /// three stripes, or (when validateEnoughSpace is true) there is no room for one more stripe.
    /// </summary>
    private async Task<Entity> AddCastorBoardStripeAsync(AddEntityArgs ae, bool validateEnoughSpace = true)
    {
        var parent = ModelerEntities.GetEntityById(ae.ParentReference) as BlockReference;
        if (parent is null)
        {
            return null;
        }

        // The stripe spans the full usable area of the panel in its running direction.
        var castorBoardsBounding = GetCastorBoardBoundingBox(parent.Id());
        var currentCastorBoardsOnParent = ParentCastorBoards(parent.Id(), ComponentSubCategory.CastorBoardStripe);

        if (currentCastorBoardsOnParent.Count == MaxNumberCastorBoardStripes)
        {
            return null;
        }

        // The ??= writes the angle back into ae, so repeated calls with the same args keep the
        // first angle. The first stripe defaults to 90 degrees; later stripes copy the first
        // existing stripe's angle, so all stripes on a panel stay parallel.
        var parentRotation = (double) (ae.RotationInZ ??= currentCastorBoardsOnParent.Count == 0 ? 90.0 : currentCastorBoardsOnParent.First().RotationAngle());
        // Only exactly 0 or ±180 counts as horizontal; any other angle, for example 90, 270 or 45,
        // is treated as vertical.
        var isHorizontalOrientation = Math.Abs(parentRotation) == 0 || Math.Abs(parentRotation) == 180;
        var orientation = isHorizontalOrientation ? Orientation.Horizontal : Orientation.Vertical;

        if (validateEnoughSpace)
        {
            // Each stripe takes its width plus a gap of 5, and the side margin is counted on both
            // sides. Example: width 100, margin 20, two stripes present: 3 × 105 + 40 = 355, so
            // horizontal stripes need a usable height of at least 355.
            var neededSpace = (currentCastorBoardsOnParent.Count + 1) * (StripeCastorBoardWidth + 5) + StripeCastorBoardSideOffset * 2;
            if (orientation == Orientation.Horizontal && castorBoardsBounding.Height < neededSpace || orientation == Orientation.Vertical && castorBoardsBounding.Width < neededSpace)
            {
                return null;
            }
        }

        // Horizontal stripes run along the width, vertical ones along the height.
        var length = orientation == Orientation.Horizontal ? castorBoardsBounding.Width : castorBoardsBounding.Height;

        ae.Size = new Size() { X = length };
        ae.AllowedParentCategories = new[] { ComponentCategory.Panel };

        // No insertion point is set here; AddInternalAsync and RecreateStoredCastorBoards
        // reposition stripes afterwards.
        var castorBoard = await _eyeshotModelerService.AddEntityAsync(ae);

        //Adding castor placeholders
        var wheelPlaceHolderParametersArgs = new AddEntityArgs
        {
            InsertionPointOnParent = Point3D.Origin,
            ParentReference = castorBoard.Id(),
            Tag = "B",
        };

        // Placeholder B sits at the board center only on long stripes. Example: offset 60 means
        // the length must exceed 300.
        if (length > CastorOnCastorBoardSideOffset * 5)
        {
            await _castorService.AddWheelPlaceHolderAsync(wheelPlaceHolderParametersArgs);
        }

        // The same args object is reused, so the order of steps matters. Example: length 800,
        // offset 60 puts A at X = -340, and the sign flip below puts C at +340.
        wheelPlaceHolderParametersArgs.InsertionPointOnParent.X = -(length / 2 - CastorOnCastorBoardSideOffset);
        wheelPlaceHolderParametersArgs.Tag = "A";
        await _castorService.AddWheelPlaceHolderAsync(wheelPlaceHolderParametersArgs);

        wheelPlaceHolderParametersArgs.InsertionPointOnParent.X *= -1;
        wheelPlaceHolderParametersArgs.Tag = "C";
        await _castorService.AddWheelPlaceHolderAsync(wheelPlaceHolderParametersArgs);

        return castorBoard;
    }

    /// <summary>
    /// Target centers for the current number of stripes. One stripe goes at the center of the
    /// usable area. Two go at points pointGap in from opposite edges, across the stripe direction.
    /// Three use the center plus those two points. Outer points are rounded to one decimal so
    /// RepositionCastorBoardStripes can match them by equality.
    /// </summary>
    private List<Point2D> GetValidCastorBoardStripeCenterPoints(Entity parent)
    {
        var bounding = GetCastorBoardBoundingBox(parent.Id());

        var strips = ParentCastorBoards(parent.Id(), ComponentSubCategory.CastorBoardStripe);
        if (strips is null || strips.Count == 0)
        {
            return new();
        }

        // Distance from an edge to the centerline of an outer stripe. Example: margin 20 and width
        // 100 give 70.
        var pointGap = StripeCastorBoardSideOffset + StripeCastorBoardWidth / 2;

        // maxX lies pointGap in from the left edge and minX pointGap in from the right edge;
        // likewise maxY is near the bottom and minY near the top.
        var maxX = bounding.Left + pointGap;
        var minX = bounding.Right - pointGap;
        var maxY = bounding.Bottom + pointGap;
        var minY = bounding.Top - pointGap;
                
        var ptL = new Point2D(maxX, bounding.Center.Y); //ptL = point left
        var ptR = new Point2D(minX, bounding.Center.Y);
        var ptB = new Point2D(bounding.Center.X, maxY);
        var ptT = new Point2D(bounding.Center.X, minY);

        // Counts every castor board on the parent, not only stripes.
        var currentStrips = GetCastorBoardsByParent(parent.Id()).Count;

        var output = new List<Point2D>();        
        // Odd counts use the center slot; with two stripes both sit at the outer points.
        if (currentStrips == 1 || currentStrips == 3)
        {
            output.Add(bounding.Center);
        }

        if (currentStrips == 1)
        {
            return output;
        }

        // Horizontal stripes are spread bottom to top, vertical ones left to right;
        // AddCastorBoardStripeAsync keeps them parallel, so the first stripe stands for all of
        // them.
        if (strips.First().GetOrientation() == Orientation.Horizontal)
        {
            output.Add(ptB.Round(1));
            output.Add(ptT.Round(1));
        }
        else
        {
            output.Add(ptL.Round(1));
            output.Add(ptR.Round(1));
        }

        return output;
    }

    /// <summary>
    /// A stripe already at a valid center point keeps its place and uses up that point. Any other
    /// stripe is moved to the first point still free, and its panel anchors are set again.
    /// </summary>
    private void RepositionCastorBoardStripes(string parentId)
    {
        var parent = ModelerEntities.GetEntityById(parentId);
        if (parent is null)
        {
            return;
        }

        var currentCastorBoardsOnParent = ParentCastorBoards(parentId, ComponentSubCategory.CastorBoardStripe);
        if (currentCastorBoardsOnParent is null) 
        {
            return;
        }

        var view = parent.ViewOrientation();
        var validCenterPoints = GetValidCastorBoardStripeCenterPoints(parent);
        foreach (var castorBoard in currentCastorBoardsOnParent)
        {
            var castorBoardInsertionPoint = castorBoard.InsertionPoint2D();
            // Matching is exact point equality, so a stripe that is off by any amount is moved.
            if (!validCenterPoints.Remove(castorBoardInsertionPoint))
            {
                // Vector from the current insertion point to the first free slot, turned into 3D
                // in the parent's view.
                var vector = new Vector2D(castorBoardInsertionPoint, validCenterPoints[0]) ;

                _eyeshotModelerService.MoveEntity(castorBoard.Id(), vector.ToVector3D(view), true);
                _eyeshotModelerService.SetAnchors(castorBoard.Id(), ComponentCategory.Panel);

                validCenterPoints.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// The full board covers the whole usable area, centered on it. Up to nine placeholders are
    /// added: corners A, C, G and I, placeholder D always, and E, F, B and H only when the size
    /// thresholds are met.
    /// </summary>
    private async Task<Entity> AddFullCastorBoardAsync(AddEntityArgs ae)
    {
        var parent = ModelerEntities.GetEntityById(ae.ParentReference) as BlockReference;
        if (parent is null)
        {
            return null;
        }

        var castorBoardsBounding = GetCastorBoardBoundingBox(parent.Id());

        ae.Size = new Size() { X = castorBoardsBounding.Width, Y = castorBoardsBounding.Height };
        ae.AllowedParentCategories = new[] { ComponentCategory.Panel };
        ae.InsertionPointOnView = castorBoardsBounding.Center;
        var castorBoard = await _eyeshotModelerService.AddEntityAsync(ae);

        var middleRowWheels = new AddEntityArgs
        {
            InsertionPointOnParent = Point3D.Origin,
            ParentReference = castorBoard.Id(),
            Tag = "E",
            RotationInZ = 90,
        };

        // E is placed at the board's origin and needs both sides of at least 350.
        if (castorBoardsBounding.Height >= MiddleRowWheelsMinSize && castorBoardsBounding.Width >= MiddleRowWheelsMinSize) //Middle row wheel on the left
        {
            await _castorService.AddWheelPlaceHolderAsync(middleRowWheels);
        }

        // F sits on the X axis near the left end. Example: width 600, offset 60 gives X = -300 +
        // 60 + 5 = -235; it depends only on the height.
        if (castorBoardsBounding.Height >= MiddleRowWheelsMinSize) //Middle row wheel on top.
        {
            middleRowWheels.InsertionPointOnParent.X = -(castorBoardsBounding.Width / 2) + CastorOnCastorBoardSideOffset + 5;
            middleRowWheels.Tag = "F";
            await _castorService.AddWheelPlaceHolderAsync(middleRowWheels);
        }

        //Middle row wheel on the right
        middleRowWheels.InsertionPointOnParent.X = castorBoardsBounding.Width / 2 - CastorOnCastorBoardSideOffset - 5;
        // D is always added. With the same example it sits at X = 300 - 60 - 5 = 235.
        middleRowWheels.Tag = "D";
        await _castorService.AddWheelPlaceHolderAsync(middleRowWheels);

        // X is reset to 0 and B and H are placed on the Y axis. Example: height 500, offset 60
        // gives B at Y = 250 - 60 + 5 = 195 and H at -195.
        if (castorBoardsBounding.Width >= MiddleRowWheelsMinSize) //Middle row wheel on bottom.
        {
            middleRowWheels.InsertionPointOnParent.X = 0;
            middleRowWheels.InsertionPointOnParent.Y = (castorBoardsBounding.Height / 2) - CastorOnCastorBoardSideOffset + 5;
            middleRowWheels.Tag = "B";
            middleRowWheels.RotationInZ = 90;
            await _castorService.AddWheelPlaceHolderAsync(middleRowWheels);

            middleRowWheels.InsertionPointOnParent.Y = -(castorBoardsBounding.Height / 2) + CastorOnCastorBoardSideOffset - 5;
            middleRowWheels.Tag = "H";
            await _castorService.AddWheelPlaceHolderAsync(middleRowWheels);
        }

        // Corner placeholders sit 70 in from both edges and are turned 135, 225, 45 and 315
        // degrees so each faces along a diagonal. Example: 600 × 500 puts A at (-230, 180).
        var cornerWheelDistance = 70;
        middleRowWheels.InsertionPointOnParent.X = -(castorBoardsBounding.Width / 2) + cornerWheelDistance;
        middleRowWheels.InsertionPointOnParent.Y = (castorBoardsBounding.Height / 2) - cornerWheelDistance;
        middleRowWheels.Tag = "A";
        middleRowWheels.RotationInZ = 135;
        await _castorService.AddWheelPlaceHolderAsync(middleRowWheels);

        middleRowWheels.InsertionPointOnParent.X = castorBoardsBounding.Width / 2 - cornerWheelDistance;
        middleRowWheels.InsertionPointOnParent.Y = (castorBoardsBounding.Height / 2) - cornerWheelDistance;
        middleRowWheels.Tag = "C";
        middleRowWheels.RotationInZ = 225;
        await _castorService.AddWheelPlaceHolderAsync(middleRowWheels);

        middleRowWheels.InsertionPointOnParent.X = -(castorBoardsBounding.Width / 2) + cornerWheelDistance;
        middleRowWheels.InsertionPointOnParent.Y = -(castorBoardsBounding.Height / 2) + cornerWheelDistance;
        middleRowWheels.Tag = "G";
        middleRowWheels.RotationInZ = 45;
        await _castorService.AddWheelPlaceHolderAsync(middleRowWheels);

        middleRowWheels.InsertionPointOnParent.X = castorBoardsBounding.Width / 2 - cornerWheelDistance;
        middleRowWheels.InsertionPointOnParent.Y = -(castorBoardsBounding.Height / 2) + cornerWheelDistance;
        middleRowWheels.Tag = "I";
        middleRowWheels.RotationInZ = 315;
        await _castorService.AddWheelPlaceHolderAsync(middleRowWheels);

        return castorBoard;
    }

    /// <summary>
    /// Places one plate at each corner of the usable area, tagged A to D, and returns plate A.
    /// Each plate is turned a further 90 degrees so its placeholder, offset 86,86 at 135 degrees,
    /// points inward.
    /// </summary>
    private async Task<Entity> AddAllCastorMountingPlates(AddEntityArgs ae)
    {
        var parent = ModelerEntities.GetEntityById(ae.ParentReference) as BlockReference;
        if (parent is null)
        {
            return null;
        }
        // Plates go on the usable-area corners lower-left, lower-right, upper-right and
        // upper-left, turned 0, 90, 180 and 270 degrees.
        var castorBoardsBounding = GetCastorBoardBoundingBox(parent.Id());

        ae.Tag = "A";
        ae.AllowedParentCategories = new[] { ComponentCategory.Panel };

        ae.InsertionPointOnView = castorBoardsBounding.LowerLeft;
        var plateA =  await _eyeshotModelerService.AddEntityAsync(ae);
        // Each plate is anchored to the panel category before its placeholder is added.
        _eyeshotModelerService.SetAnchors(plateA.Id(), ComponentCategory.Panel);
        await AddCastorPlatePlaceHolder(plateA.Id(), ae.Tag);

        ae.Tag = "B";
        ae.InsertionPointOnView = castorBoardsBounding.LowerRight;
        ae.RotationInZ = 90;
        var plateB = await _eyeshotModelerService.AddEntityAsync(ae);
        _eyeshotModelerService.SetAnchors(plateB.Id(), ComponentCategory.Panel);
        await AddCastorPlatePlaceHolder(plateB.Id(), ae.Tag);

        ae.Tag = "C";
        ae.InsertionPointOnView = castorBoardsBounding.UpperRight;
        ae.RotationInZ = 180;
        var plateC = await _eyeshotModelerService.AddEntityAsync(ae);
        _eyeshotModelerService.SetAnchors(plateC.Id(), ComponentCategory.Panel);
        await AddCastorPlatePlaceHolder(plateC.Id(), ae.Tag);

        ae.Tag = "D";
        ae.InsertionPointOnView = castorBoardsBounding.UpperLeft;
        ae.RotationInZ = 270;
        var plateD = await _eyeshotModelerService.AddEntityAsync(ae);
        _eyeshotModelerService.SetAnchors(plateD.Id(), ComponentCategory.Panel);
        await AddCastorPlatePlaceHolder(plateD.Id(), ae.Tag);
        // One entity is returned for the set of four; removal treats the set as a whole.
        return plateA;
    }

    /// <summary>
    /// Usable area for boards. It starts from the box around every panel in the parent's view. Each
    /// side is pulled in to the parent's own edge when some panel's insertion point lies beyond the
    /// parent's on that side. Example: with panels at X 0 and 500 and the parent at 0, the right
    /// side becomes the parent's right edge. Returns null when the parent is missing.
    /// </summary>
    private RectangleBoundingBox GetCastorBoardBoundingBox(string parentId)
    {
        var parent = ModelerEntities.GetEntityById(parentId);

        if (parent is null)
        { 
            return null;
        }

        var view = parent.ViewOrientation();
        var parentBoundingBox = parent.Bounding2D();
        var castorBoardBoundingBox = ViewBoundingBox(parent.ViewOrientation());
        var minPt = (castorBoardBoundingBox.BoxMin.Clone()) as Point2D;
        var maxPt = (castorBoardBoundingBox.BoxMax.Clone()) as Point2D;

        // Includes the parent itself, which never satisfies the strict comparisons below.
        var currentPanels = ModelerEntities.ByCategory(ComponentCategory.Panel, true).ByView(view).ToList();
        if (currentPanels.Any(x => x.InsertionPoint2D().X < parent.InsertionPoint2D().X))
        {
            minPt.X = parentBoundingBox.BoxMin.X;
        }
        if (currentPanels.Any(x => x.InsertionPoint2D().X > parent.InsertionPoint2D().X))
        {
            maxPt.X = parentBoundingBox.BoxMax.X;
        }
        if (currentPanels.Any(x => x.InsertionPoint2D().Y < parent.InsertionPoint2D().Y))
        {
            minPt.Y = parentBoundingBox.BoxMin.Y;
        }
        if (currentPanels.Any(x => x.InsertionPoint2D().Y > parent.InsertionPoint2D().Y))
        {
            maxPt.Y = parentBoundingBox.BoxMax.Y;
        }

        return new RectangleBoundingBox(minPt, maxPt);
    }

    /// <summary>
    /// Clears every castor board and the blocks described as "SCALED_CASTORBOARD", then updates the
    /// document parameter; used before a preset is applied.
    /// </summary>
    private async Task RemoveAllCastorBoards()
    {
        _eyeshotModelerService.RemoveAllEntities(ComponentCategory.CastorBoards);

        var castorBoardsBlocks = ModelerBlocks.Where(x => x.Description.IsUsable() && x.Description.Equals("SCALED_CASTORBOARD")).Select(x => x.Name).ToList();
        _eyeshotModelerService.RemoveBlocks(castorBoardsBlocks);

        await SetAnyCastorBoardPlacedParameter();
    }

    /// <summary>
    /// Subcategory of the first board on the panel, or None for an empty panel; SetSelectables uses
    /// it to keep one board type per panel.
    /// </summary>
    private ComponentSubCategory GetContaningCastorBoardType(string parentId)
    {
        var entity = ModelerEntities.ByCategory(ComponentCategory.CastorBoards, true)
            .ByParent(parentId)
            .FirstOrDefault();
        if (entity is null)
        {
            return ComponentSubCategory.None;   
        }

        return entity.SubCategory();
    }

    /// <summary>
    /// Minimum panel size per type: 200 × 100 for a stripe, 300 × 300 for a full board, and the
    /// component's own size for a plate. The whole panel box is compared, not the usable area.
    /// Example: a 250 × 250 panel accepts a stripe but not a full board.
    /// </summary>
    private static bool DoesCastorBoardFitsOnPanel(CaseComponent castorBoard, Entity panel)
    {
        var b = panel.Bounding2D();
        var minBoardBounding = new RectangleBoundingBox();
       
        switch(castorBoard.SubCategoryType)
        {
            case ComponentSubCategory.CastorBoardStripe:
                minBoardBounding = new RectangleBoundingBox(Point2D.Origin, new Point2D(200, 100));
                break;

            case ComponentSubCategory.CastorBoardFull:
                minBoardBounding = new RectangleBoundingBox(Point2D.Origin, new Point2D(300, 300));
                break;

            case ComponentSubCategory.CastorBoardMountingPlate:
                minBoardBounding = new RectangleBoundingBox(Point2D.Origin, new Point2D(castorBoard.Size.X, castorBoard.Size.Y));
                break;
        }

        return b.Width >= minBoardBounding.Width && b.Height >= minBoardBounding.Height;
    }

    /// <summary>
    /// Limits are 3 stripes (the default), 1 full board and 4 plates. Plates arrive four at a time,
    /// so one placement reaches the limit. A stripe panel also counts as full when there is no room
    /// for another stripe.
    /// </summary>
    private bool MaxAmountCastorBoardsPlaced(string parentId, ComponentSubCategory castorBoardType)
    {
        var maxAmountAllowedPerPanel = 3;
        switch (castorBoardType)
        {
            case ComponentSubCategory.CastorBoardFull:
                maxAmountAllowedPerPanel = 1;
                break;

            case ComponentSubCategory.CastorBoardMountingPlate:
                maxAmountAllowedPerPanel = 4;
                break;
        }

        return ParentCastorBoards(parentId, castorBoardType).Count == maxAmountAllowedPerPanel
            || castorBoardType == ComponentSubCategory.CastorBoardStripe && !CanAddCastorBoardStripeOnPanel(parentId);
    }

    /// <summary>
    /// Uses the same space rule as AddCastorBoardStripeAsync, with the orientation of the existing
    /// stripes; the first stripe on a panel is always allowed here.
    /// </summary>
    private bool CanAddCastorBoardStripeOnPanel(string parentId)
    {
        var currentCastorStripes = ParentCastorBoards(parentId, ComponentSubCategory.CastorBoardStripe);
        if (currentCastorStripes.Count == 0)
        {
            return true;
        }

        if (currentCastorStripes.Count == 3)
        {
            return false;
        }
     
        var neededSpace = (currentCastorStripes.Count + 1) * (StripeCastorBoardWidth + 5) + StripeCastorBoardSideOffset * 2;
        var castorBoardsBounding = GetCastorBoardBoundingBox(parentId);
        var stripeOrientation = currentCastorStripes.First().GetOrientation();
        // Each orientation checks only its own axis. Example: two vertical stripes with width 100
        // and margin 20 need a usable width of at least 355.
        return (stripeOrientation != Orientation.Horizontal || castorBoardsBounding.Height >= neededSpace) && (stripeOrientation != Orientation.Vertical || castorBoardsBounding.Width >= neededSpace);
    }

    /// <summary>
    /// Adds one placeholder on the plate at offset (86, 86), turned 135 degrees and carrying the
    /// plate's tag.
    /// </summary>
    private Task<Entity> AddCastorPlatePlaceHolder(string castorPlateId, string tag)
    {
        var addArgs = new AddEntityArgs
        {
            InsertionPointOnParent = new Point3D(86, 86),
            ParentReference = castorPlateId,
            RotationInZ = 135,
            Tag = tag
        };
        // Plates placed as a set wait for their placeholders, so castors restored on them find
        // them; a preset's plate does not wait.
        return _castorService.AddWheelPlaceHolderAsync(addArgs);
    }

    #region CastorBoards reset (Store & Restore) when size changes

    /// <summary>
    /// Every add, remove and preset path ends here, so the document parameter follows whether any
    /// castor board exists.
    /// </summary>
    private async Task SetAnyCastorBoardPlacedParameter()
    {
        var anyCastorBoardsPlaced = ModelerEntities.ByCategory(ComponentCategory.CastorBoards, true).Any();
        await _documentManagerService.SetParameterValueAsync("AnyCastorBoardPlaced", anyCastorBoardsPlaced);
    }

    /// <summary>
    /// Rebuilds the boards on each panel that holds stripes or a full board; panels that hold only
    /// mounting plates are skipped.
    /// </summary>
    public async Task<bool> RecreateCastorBoardsAfterSizeChangeAsync()
    {
        var parents = ModelerEntities.ByCategory(ComponentCategory.CastorBoards, true)
            .Where(x => x.SubCategory() != ComponentSubCategory.CastorBoardMountingPlate)
            .Select(x => x.ParentReference()).Distinct().ToList();

        foreach (var parentId in parents)
        {
            await RecreateStoredCastorBoards(parentId);
        }

        _castorService.SetCastorPlaceHoldersVisibility(false);

        return true;
    }

    /// <summary>
    /// The first stored board's component, subcategory and rotation drive the rebuild of the whole
    /// panel. A panel with no boards returns at once.
    /// </summary>
    private async Task<bool> RecreateStoredCastorBoards(string parentId, double rotationAngle = 0)
    {
        //Store current CastorBoards on the panel.
        var storedCastorBoards = StoreCastorBoards(parentId);
        if (storedCastorBoards.Count == 0)
        {
            return true;
        }

        // Read before removal, because the entity is gone afterwards.
        var firstCastorBoard = ModelerEntities.GetEntityById(storedCastorBoards.First().CastorBoardId);
        var firstCastorBoardComponentId = firstCastorBoard.ComponentId();
        var firstCastorBoardSubCategory = firstCastorBoard.SubCategory();
        var firstCastorBoardRotation = firstCastorBoard.RotationAngle();

        //Remove blocks & entities for current CastorBoards
        var blocksIdsToRemove = storedCastorBoards.Select(x => x.CastorBoardId).ToList();
        // Blocks and entities are both removed by the stored board IDs.
        _eyeshotModelerService.RemoveBlocks(blocksIdsToRemove);
        _eyeshotModelerService.RemoveEntities(blocksIdsToRemove);

        var entityArgs = new AddEntityArgs
        {
            ComponentId = firstCastorBoardComponentId,
            ParentReference = parentId,
            ViewOrientation = firstCastorBoard.ViewOrientation(),
        };

        switch (firstCastorBoardSubCategory)
        {
            case ComponentSubCategory.CastorBoardFull:
            {
                //recreate single CastorBoard
                var castorBoard = await AddFullCastorBoardAsync(entityArgs);
                // Castors are restored only when the new board was actually added.
                if (castorBoard is not null)
                {
                    await RestoreStripes(storedCastorBoards);
                }
            }
            break;

            case ComponentSubCategory.CastorBoardStripe:
            {
                // Example: stored rotation 90 plus an angle of 90 gives 180, so the stripes become
                // horizontal. A size change passes 0 and keeps the stored rotation.
                entityArgs.RotationInZ = rotationAngle != 0 ? (firstCastorBoardRotation + rotationAngle).NormalizeRotationAngle() : firstCastorBoardRotation;

                _eyeshotModelerService.RemoveEntities(blocksIdsToRemove);

                // Re-adds as many stripes as were stored and stops at the first refusal, so a
                // smaller panel may end up with fewer stripes. RotationInZ is already set, so
                // every stripe gets the same angle.
                for (int indx = 0; indx < storedCastorBoards.Count; indx++)
                {
                    var castorBoard = await AddCastorBoardStripeAsync(entityArgs);
                    if (castorBoard is null)
                    {
                        break;
                    }
                }

                RepositionCastorBoardStripes(parentId);

                await RestoreStripes(storedCastorBoards, rotationAngle);
            }
            break;

            case ComponentSubCategory.CastorBoardMountingPlate:
            {
                // Always re-creates the full set of four plates, whatever was stored.
                await AddAllCastorMountingPlates(entityArgs);
                await RestoreStripes(storedCastorBoards);
            }
            break;
        }

        _castorService.SetCastorPlaceHoldersVisibility(false);

        return true;
    }

    /// <summary>
    /// For each board, records its ID, parent, castors and its position index. Boards are ordered
    /// across the stripe direction: by Y for horizontal, by X for vertical. RestoreStripes relies
    /// on this index.
    /// </summary>
    private List<CastorsOnCastorBoards> StoreCastorBoards(string parentId)
    {
        var storedCastorBoardsOnPanels = new List<CastorsOnCastorBoards>();

        var castorBoards = GetCastorBoardsByParent(parentId);

        if (castorBoards is null || castorBoards.Count == 0) return storedCastorBoardsOnPanels;

        var orientation = castorBoards.First().GetOrientation();
        switch (orientation)
        {
            case Orientation.Horizontal:
            default:
                castorBoards = castorBoards.OrderBy(x => x.InsertionPoint2D().Y).ToList();
                break;
            case Orientation.Vertical:
                castorBoards = castorBoards.OrderBy(x => x.InsertionPoint2D().X).ToList();
                break;
        }

        foreach (var castorBoard in castorBoards)
        {
            var castorsOnCastorBoard = new List<CastorOnCastorBoard>();
            // AddRange enumerates at once, so the castors are captured before the boards are
            // removed. Placeholders are left out by component ID, so only real castors are
            // restored.
            castorsOnCastorBoard.AddRange(ModelerEntities.Where(x => x.ParentReference().Equals(castorBoard.Id()) &&
                                         x.ComponentId() != _castorService.CastorPlaceHolderComponentId)
                                     .Select(t => new CastorOnCastorBoard
                                     {
                                         Tag = t.Tag(),
                                         ComponentId = t.ComponentId(),
                                     }));

            IEnumerable<CastorOnCastorBoard> castors = castorsOnCastorBoard;

            storedCastorBoardsOnPanels.Add(new CastorsOnCastorBoards()
            {
                CastorBoardId = castorBoard.Id(),
                ParentId = parentId,
                Vector = null,
                Index = storedCastorBoardsOnPanels.Count,
                Orientation = orientation,
                Castors = castors,
            });
        }

        return storedCastorBoardsOnPanels;
    }

    /// <summary>
    /// Example: three stored stripes (indices 0, 1, 2) and two new ones give removed = 1.
    /// RemoveRange drops index 1, index 0 goes to new[0], and index 2 goes to new[2 - 1] = new[1].
    /// The outer stripes keep their castors and the middle stripe's castors are dropped.
    /// </summary>
    private async Task<bool> RestoreStripes(List<CastorsOnCastorBoards> storedCastorBoards, double rotationAngle = 0)
    {
        foreach (var parentId in storedCastorBoards.Select(x => x.ParentId).Distinct().ToList())
        {
            var originalCastorBoardsOnParent = storedCastorBoards.Where(x => x.ParentId == parentId).OrderBy(x => x.Index).ToList();

            var newCastorBoardsOnParent = GetCastorBoardsByParent(parentId);
            // A panel that got no boards back is skipped, and its stored castors are not restored.
            if(newCastorBoardsOnParent.Count == 0)
            {
                continue;
            }

            int removedCastorBoards = originalCastorBoardsOnParent.Count - newCastorBoardsOnParent.Count;
            originalCastorBoardsOnParent.RemoveRange(1, removedCastorBoards);

            if (newCastorBoardsOnParent.Count > 1)
            {
                var adjustedOrientation = newCastorBoardsOnParent.First().GetOrientation();
                // With several new stripes, the new list is reversed when it is vertical after a
                // positive rotation or horizontal after a negative one.
                if (adjustedOrientation == Orientation.Vertical && rotationAngle > 0 || adjustedOrientation == Orientation.Horizontal && rotationAngle < 0)
                {
                    newCastorBoardsOnParent.Reverse();
                }
            }

            foreach (var originalCastorBoardOnParent in originalCastorBoardsOnParent)
            {
                var newIndex = originalCastorBoardOnParent.Index > 0 ? originalCastorBoardOnParent.Index - removedCastorBoards : originalCastorBoardOnParent.Index;
                // The castor service receives the old board ID and its stored castors, together
                // with the ID of the new board they now belong to.
                await _castorService.RestoreCastorsOnCastorBoardsAsync(originalCastorBoardOnParent.CastorBoardId, originalCastorBoardOnParent.Castors, newCastorBoardsOnParent[newIndex].Id());
            }
        }

        return true;
    }

    #endregion

    #region - Pick State -

    /// <summary>
    /// Both callbacks stay registered for the service's lifetime.
    /// </summary>
    private void ConfigurePickstate()
    {
        _pickStateService.SubscribeEnterPickState(OnEnterPickState);
        _pickStateService.SubscribeExitPickState(OnExitPickState);
    }

    /// <summary>
    /// On the wheels page, placeholders are shown only while a CastorBoardCaster is being added.
    /// SetSelectables is not awaited and may still be running when the renderer refreshes.
    /// </summary>
    public async void OnEnterPickState(PickStateContext context)
    {
        if (_navigationService.CurrentNavigationItemId.Equals(NavigationIds.NavWheels))
        {
            SetSelectables();

            var pickStateComponent = await GetPickStateComponent();
            if (pickStateComponent is null)
            {
                return;
            }

            _castorService.SetCastorPlaceHoldersVisibility(pickStateComponent.SubCategoryType.Equals(ComponentSubCategory.CastorBoardCaster));
            _eyeshotModelerService.RefreshRenderer();
        }
    }

    private async Task<CaseComponent> GetPickStateComponent()
    {
        // Returns null unless a pick state is active with the Add action.
        return _pickStateService.IsActive && _pickStateService.CurrentState.Action == PickStateAction.Add ? await CaseComponentService.GetAsync(_pickStateService.CurrentState.ComponentId) : null;
    }

    /// <summary>
    /// Without an add in progress, every castor board and caster is selectable. Adding a board
    /// makes eligible panels selectable; adding a caster makes the matching cavities or
    /// placeholders selectable. The final list is narrowed to entities related to a visible view.
    /// </summary>
    public async void SetSelectables()
    {
        var selectableEntities = ModelerEntities.ByCategories(new ComponentCategory[] { ComponentCategory.CastorBoards, ComponentCategory.Caster });
        var pickStateComponent = await GetPickStateComponent();

        if (pickStateComponent is not null)
        {
            if (pickStateComponent.CategoryType == ComponentCategory.CastorBoards)
            {
                //Assign selectable castorboards
                selectableEntities = ModelerEntities.ByCategory(ComponentCategory.Panel, true)
                    .Where(x => DoesCastorBoardFitsOnPanel(pickStateComponent, x))
                    .Where(x => { var type = GetContaningCastorBoardType(x.Id()); return type == ComponentSubCategory.None || type == pickStateComponent.SubCategoryType; })
                    .Where(x => !MaxAmountCastorBoardsPlaced(x.Id(), pickStateComponent.SubCategoryType));
            }
            else
            {
                switch (pickStateComponent.SubCategoryType)
                {
                    case ComponentSubCategory.Caster:
                        selectableEntities = ModelerEntities.BySubCategories(ComponentSubCategory.CasterCavity, ComponentSubCategory.CasterPlaceholderCavity);
                        break;

                    case ComponentSubCategory.RecessedCaster:
                        selectableEntities = ModelerEntities.BySubCategories(ComponentSubCategory.RecessedCasterCavity, ComponentSubCategory.RecessedCasterPlaceholderCavity)
                            .Where(x => !_castorService.MaxAmountRecessedCastorsPlaced(x.Id()));
                        break;

                    default:
                        selectableEntities = ModelerEntities.BySubCategory(ComponentSubCategory.CasterPlaceholder);
                        break;

                }
            }
        }

        var viewOrientations = _eyeShotRendererService.VisibleViewOrientations; //Adding Any because of mirroring.
        // An entity stays selectable when any of its related view orientations is visible.
        selectableEntities = selectableEntities.Where(x => viewOrientations.Intersect(x.RelatedViewOrientations()).Any());

        _eyeshotModelerService.SetSelectable(selectableEntities.Ids());
        _eyeshotModelerService.RefreshRenderer();
    }

    /// <summary>
    /// Leaving the pick state refreshes selection and hides placeholders on the wheels page only.
    /// </summary>
    public void OnExitPickState()
    {
        if (_navigationService.CurrentNavigationItemId.Equals(NavigationIds.NavWheels))
        {
            SetSelectables();
            _castorService.SetCastorPlaceHoldersVisibility(false);
            _eyeshotModelerService.RefreshRenderer();
        }
    }

    #endregion

    #region - Presets -

    /// <summary>
    /// Existing boards are cleared and the pick state is left before any check, so an empty preset
    /// still leaves the model without castor boards. Components outside the CastorBoards category
    /// are skipped.
    /// </summary>
    public async Task<bool> ApplyPresetAsync(Preset preset)
    {
        await RemoveAllCastorBoards();
        _pickStateService.ExitPickState();

        if (preset.PresetComponents.IsNotUsable())
        {
            return true;
        }

        foreach (var item in preset.PresetComponents)
        {
            var component = await CaseComponentService.GetAsync(item.ComponentId);
            if (component is not null && component.CategoryType == ComponentCategory.CastorBoards)
            {
                var args = new AddEntityArgs
                {
                    ComponentId = item.ComponentId,
                    RotationInZ = item.Rotation,
                    Id = item.UniqueReference,
                    Anchors = item.Anchors,
                    ParentReference = item.ParentReference
                };

                Entity addedEntity;
                switch (component.SubCategoryType)
                {
                    case ComponentSubCategory.CastorBoardStripe:
                        // Stripes are not repositioned here; their place comes from the preset's
                        // anchors.
                        addedEntity = await AddCastorBoardStripeAsync(args);
                        _eyeshotModelerService.ApplyAnchors(addedEntity.Id());
                        break;

                    case ComponentSubCategory.CastorBoardFull:
                        // The full board is rebuilt from the current usable area; the preset's
                        // rotation and anchors are not used by AddFullCastorBoardAsync.
                        await AddFullCastorBoardAsync(args);
                        break;

                    case ComponentSubCategory.CastorBoardMountingPlate:
                        // Plates are added one at a time, as stored in the preset, each with the
                        // placeholder tag from its preset item.
                        addedEntity = await _eyeshotModelerService.AddEntityAsync(args);
                        _eyeshotModelerService.ApplyAnchors(addedEntity.Id());
                        AddCastorPlatePlaceHolder(addedEntity.Id(), item.Tag).SafeFireAndForget();
                        break;
                }

                // Updated after each board, not once at the end.
                await SetAnyCastorBoardPlacedParameter();
            }
        }

        return true;
    }

    /// <summary>
    /// Exports every castor board, each mounting plate separately, in the form ApplyPresetAsync
    /// reads back.
    /// </summary>
    public List<PresetComponent> GetPresetComponentsForCurrentConfiguration()
    {
        return ModelerEntities.ByCategories(new[] { ComponentCategory.CastorBoards })
            .Select(x => x.ToPresetComponent()).ToList();
    }

    #endregion
}
