/*
 * Contract for entities identified by an integer Id.
 */
namespace MILAVEX.CaseDesigner.Api.Data.Entities
{
    public interface IEntity
    {
        int Id { get; set; }
    }
}
