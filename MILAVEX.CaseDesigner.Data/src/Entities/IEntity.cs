/*
 * Gives every entity an integer Id, which IDataProvider<T> requires of T.
 */
namespace MILAVEX.CaseDesigner.Data.Entities
{
	public interface IEntity
	{
		int Id { get; set; }
	}
}
