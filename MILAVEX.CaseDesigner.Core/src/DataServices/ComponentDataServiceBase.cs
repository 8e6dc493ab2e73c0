using Microsoft.EntityFrameworkCore;

using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Core.DataServices
{
	/// <summary>
	/// Base class for Component and Preset data services
	/// Contains all shared component lookup logic
	/// </summary>
	internal abstract class ComponentDataServiceBase
	{
		protected readonly IApplicationContextService _applicationContextService;
		private readonly Func<CaseDesignerModel> _appDbContext;

		/// <summary>
		/// System Constructor.
		/// </summary>
		protected ComponentDataServiceBase(
			IApplicationContextService applicationContextService,
			Func<CaseDesignerModel> appDbContext)
		{
			_applicationContextService = applicationContextService;
			_appDbContext = appDbContext;
		}

		/// <summary>
		/// Gets a Component's unique id by its system code, used when getting the wrong type of id but code is known
		/// </summary>
		/// <remarks>
		/// Risk in the code can result in unresolved reference ids where a reference to a component id is used when a master version is required, 
		/// this helps us as we can convert code references from updated components, such as preference manipulators.
		/// </remarks>
		protected async Task<int> GetComponentIdByCodeAsync(string code)
		{
			// A null code short-circuits to the same -1 sentinel used for "not found", so callers
			// test one value and no query is made.
			if (code is null)
			{
				return -1;
			}

			// A fresh context per call from the factory, disposed on return, so the service holds
			// no long-lived context.
			await using CaseDesignerModel userContext = _appDbContext();

			// Projects to Id and Code only; SingleOrDefaultAsync throws if two components share a
			// code, and -1 comes back when none match.
			return (await userContext.Components
				.Select(c => new { c.Id, c.Code })
				.SingleOrDefaultAsync(x => x.Code == code))?.Id ?? -1;
		}
	}
}
