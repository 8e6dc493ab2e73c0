using MILAVEX.CaseDesigner.Data.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Data.Providers.Interfaces
{
	/// <summary>
	/// Base data provider interface
	/// </summary>
	public interface IDataProvider<T> where T : IEntity
	{
		/// <summary>
		/// Get all data asynchronously
		/// </summary>
		Task<IEnumerable<T>> GetAllAsync();

		/// <summary>
		/// Get entity by id asynchronously
		/// </summary>
		/// <param name="id">entity id</param>
		Task<T> GetByIdAsync(int id);
	}
}
