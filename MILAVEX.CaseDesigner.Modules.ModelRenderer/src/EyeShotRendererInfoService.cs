/*
 * Gives a read-only view of the current case orientation, taken from the renderer service passed
 * to the constructor.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public class EyeShotRendererInfoService : IEyeShotRendererInfoService
{
    private readonly EyeShotRendererService _eyeshotRendererService;

    public EyeShotRendererInfoService(EyeShotRendererService eyeshotRendererService)
    {
        _eyeshotRendererService = eyeshotRendererService;
    }
    /// <summary>
    /// Reads the value from the service on every access and does not cache it.
    /// </summary>
    public CaseView CurrentViewOrientation => _eyeshotRendererService.CurrentViewOrientation;
}
