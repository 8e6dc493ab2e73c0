/*
 * Lets a settings collection item report whether it may be deleted.
 */
namespace MILAVEX.CaseDesigner.Models;

public interface IDeletableSettingCollectionItem
{
    bool IsDeletable { get; }
}
