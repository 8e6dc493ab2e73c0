/*
 * Clears earlier scaled blocks, template components and fastener-layer entities from the modeler,
 * then rebuilds the case assembly from the active document's components. Rendering starts at each
 * case view name as a root parent and walks down the parent-reference tree. Each component becomes
 * one entity through the modeler service, and that entity's name becomes the parent name for the
 * next level. RenderCaseComponent adds a single component on its own, without its children.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using devDept.Eyeshot.Entities;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using Prism.Logging;
using Position = MILAVEX.CaseDesigner.Models.Position;
using Size = MILAVEX.CaseDesigner.Models.Size;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services
{
    public class CaseAssemblyRenderService : ICaseAssemblyRenderService
    {
        private readonly IEyeShotModelerService _eyeshotModelerService;
        private readonly IDocumentManagerService _documentManagerService;
        private readonly ICaseComponentService _caseComponentService;
        private readonly ILogger _logger;

        public CaseAssemblyRenderService(IEyeShotModelerService entityInteractionService,
            IDocumentManagerService documentManagerService, ICaseComponentService caseComponentService, ILogger logger)
        {
            _eyeshotModelerService = entityInteractionService;
            _documentManagerService = documentManagerService;
            _caseComponentService = caseComponentService;
            _logger = logger;
        }

        /// <summary>
        /// Clearing runs before the null or empty check, so a missing or empty document still
        /// leaves the modeler without the old output and returns an already completed task. The
        /// lists built by the view walks are not used here.
        /// </summary>
        public Task RenderModel(IDocument document)
        {
            _eyeshotModelerService.RemoveBlocks(x => x.Description == "SCALED_BLOCK");
            _eyeshotModelerService.RemoveEntities(x => x.IsTemplateComponent());
            _eyeshotModelerService.RemoveEntities(x => x.LayerName == "FASTENER");

            if (document == null || document.CaseComponents.IsNotUsable())
            {
                return Task.CompletedTask;
            }

            try
            {
                // The views run in parallel on the thread pool; each walks only the components
                // whose parent is that view's name, such as "Bottom" (passed by name, as the views
                // share their values with other names, e.g. Back with Rear). The catch only sees
                // exceptions thrown while starting the tasks, not failures inside them, which
                // surface when the returned task is awaited.
                return Task.WhenAll(Task.Run(() => RenderChildComponentsAsync(nameof(CaseView.Case))),
                    Task.Run(() => RenderChildComponentsAsync(nameof(CaseView.Bottom))), Task.Run(() => RenderChildComponentsAsync(nameof(CaseView.Top))),
                    Task.Run(() => RenderChildComponentsAsync(nameof(CaseView.Left))),
                    Task.Run(() => RenderChildComponentsAsync(nameof(CaseView.Front))), Task.Run(() => RenderChildComponentsAsync(nameof(CaseView.Back))),
                    Task.Run(() => RenderChildComponentsAsync(nameof(CaseView.Right))));
            }
            catch (Exception ex)
            {
                _logger.Log(ex);
                throw;
            }
        }

        /// <summary>
        /// Adds only this component and not its children. The parent reference is upper-cased
        /// invariantly, and the Z rotation is taken from Rotation.
        /// </summary>
        public async Task RenderCaseComponent(CaseComponent cc)
        {
            await _eyeshotModelerService.AddEntityAsync(new AddEntityArgs
            {
                Tag = cc.Tag,
                ParentReference = cc.ParentReference.ToUpperInvariant(),
                InsertionPointOnParent = new(cc.Position.X, cc.Position.Y, cc.Position.Z),
                ViewOrientation = cc.CaseView,
                Size = new(cc.Size.X, cc.Size.Y, cc.Size.Z),
                CaseComponent = cc,
                Anchors = cc.Anchors,
                RotationInX = cc.RotationInX,
                RotationInY = cc.RotationInY,
                RotationInZ = cc.Rotation,
                VectorRotation = cc.VectorRotation
            });
        }

        /// <summary>
        /// Depth-first walk that returns each component's descendants before the component itself.
        /// For example, Bottom holding panel P, which holds hinge H, yields [H, P]. The components
        /// are read from the document manager's ActiveDocument, not from the document passed to
        /// RenderModel.
        /// </summary>
        private async Task<List<Entity>> RenderChildComponentsAsync(string parentName, string displayGroupName = "")
        {
            var entitiesToAdd = new List<Entity>();
            List<CaseComponent> matches = [];
            // The match ignores case, so a component whose parent reference is "BOTTOM" still
            // falls under the "Bottom" walk. Matches are copied into a list before any await
            // happens.
            matches.AddRange(_documentManagerService.ActiveDocument.CaseComponents
                .Where(i => i.ParentReference.Equals(parentName, StringComparison.OrdinalIgnoreCase)));

            if (matches.Count == 0)
            {
                return entitiesToAdd;
            }

            foreach (var match in matches)
            {
                // Root calls pass an empty group, so top-level components keep their own
                // DisplayGroup. Below the root, every descendant is given its parent's group, so
                // one group spreads down the whole subtree.
                if (displayGroupName.IsUsable())
                {
                    match.DisplayGroup = displayGroupName;
                }

                var parentEntity = await _eyeshotModelerService.AddEntityAsync(new AddEntityArgs
                {
                    Tag = match.Tag,
                    ParentReference = match.ParentReference.ToUpper(),
                    InsertionPointOnParent = new(match.Position.X, match.Position.Y, match.Position.Z),
                    ViewOrientation = match.CaseView,
                    Size = new(match.Size.X, match.Size.Y, match.Size.Z),
                    CaseComponent = match,
                    Anchors = match.Anchors,
                    RotationInX = match.RotationInX,
                    RotationInY = match.RotationInY,
                    RotationInZ = match.Rotation,
                    VectorRotation = match.VectorRotation
                });

                // Modeling components are still added, so their children can attach to them, but
                // they are hidden from view.
                if (match.CategoryType == ComponentCategory.MODELING)
                {
                    _eyeshotModelerService.SetVisibility(parentEntity.Id(), false);
                }

                // When no entity comes back, that component's children are not searched for under
                // it.
                if (parentEntity is null)
                {
                    continue;
                }

                // Children are found by the new entity's name rather than by the component's
                // parent reference. The parent is appended after its children.
                var childEntities = await RenderChildComponentsAsync(parentEntity.Name(), match.DisplayGroup);
                entitiesToAdd.AddRange(childEntities);

                entitiesToAdd.Add(parentEntity);
            }

            return entitiesToAdd;
        }
    }
}
