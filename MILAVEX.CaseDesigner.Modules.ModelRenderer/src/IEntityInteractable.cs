/*
 * Contract for components the user edits directly: add, remove, rotate, exchange, mirror and
 * center on parent, each asynchronous and limited to the categories the implementation reports as
 * affected.
 */
using MILAVEX.CaseDesigner.Core.EyeShot;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface IEntityInteractable
{
    List<ComponentCategory> AffectedCategories { get; }

    #region public methodes

    Task<Entity> AddAsync(string code);
    /// <summary>
    /// This overload names the parent and a 2D insertion point on that parent.
    /// </summary>
    Task<Entity> AddAsync(string code, string parentId, Point2D insertionPointOnParent);

    Task<bool> RemoveAsync(string entityId);
    Task<bool> RemoveAllAsync(ComponentCategory category);

    Task<bool> RotateAsync(string entityId, double angle);

    /// <summary>
    /// The result is nullable, so an exchange may produce no entity.
    /// </summary>
    Task<Entity?> ExchangeAsync(string entityId, string code);

    /// <summary>
    /// Unlike the other edit methods, mirroring returns a string rather than a bool or an entity.
    /// </summary>
    Task<string> MirrorAsync(string entityId, MirrorOption mirrorOption);

    Task<bool> CenterOnParent(string entityId, Orientation orientation);
    #endregion
}
