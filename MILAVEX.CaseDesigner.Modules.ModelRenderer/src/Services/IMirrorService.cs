/*
 * Contract for mirroring: listing the mirror options of an entity, applying one option, and
 * mirroring a whole view.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

public interface IMirrorService
{
    List<MirrorOption> GetEntityMirrorOptions(string entityId);

    Task<Entity?> ApplyMirrorOption(MirrorOption mirrorOption);

    Task<List<Entity>> MirrorView(CaseView viewOrientation);
}
