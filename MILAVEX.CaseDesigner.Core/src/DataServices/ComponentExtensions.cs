using MILAVEX.CaseDesigner.Common.Licensing;
using MILAVEX.CaseDesigner.Models;

using CoreComponent = MILAVEX.CaseDesigner.Models.Component;
using EntityComponent = MILAVEX.CaseDesigner.Data.Entities.Component;

namespace MILAVEX.CaseDesigner.Core.DataServices
{
	/// <summary>
	/// Common Component Extensions
	/// </summary>
	public static class ComponentExtensions
	{
		/// <summary>
		/// Adds filtering for the results based on login categories and sub-categories
		/// </summary>
		/// <param name="input">Any collection of Component Models</param>
		/// <param name="categories">A list of category keys the user is allowed to view</param>
		/// <param name="subCategories">A list of sub-category keys the user is allowed to view </param>
		/// <returns></returns>
		public static IEnumerable<CoreComponent> FilterOnCategories(this IEnumerable<CoreComponent> input, IList<ComponentCategory> categories, IList<ComponentSubCategory> subCategories)
		{
			// With neither list usable nothing is filtered; if only one is usable the other
			// becomes an empty array and matches nothing.
			if (categories.IsNotUsable() && subCategories.IsNotUsable())
			{
				return input;
			}

			// Zero-valued keys are dropped, so a category enum member with value 0 never admits a
			// component.
			int[] categoryArray = categories.IsUsable()
				? new List<int>(categories.Cast<int>().Where(x => x != 0)).ToArray()
				: [];

			int[] subCategoryArray = subCategories.IsUsable()
				? new List<int>(subCategories.Cast<int>().Where(x => x != 0)).ToArray()
				: [];

			// A component passes if either its category or its sub-category is allowed; a null
			// Category or SubCategory only skips that half of the test.
			return input.Where(x => (x.Category != null && categoryArray.Contains((int)x.CategoryType)) || (x.SubCategory != null && subCategoryArray.Contains((int)x.SubCategoryType)));
		}

		/// <summary>
		/// Adds filtering for the results, when fetching user less data components, only show components with 
		/// no customer restriction. When fetching customer data, control results to match the customer restriction
		/// </summary>
		/// <param name="input">Any collection of Component entities</param>
		/// <param name="license">The user's license</param>
		/// <returns></returns>
		public static IEnumerable<EntityComponent> FilterOnLicensedCustomer(this IEnumerable<EntityComponent> input, License license)
		{
			// Without a licence or a usable customer id, only components with no customer
			// restriction are returned.
			if (license is null || license.Customer.Id.IsNotUsable())
			{
				return input.Where(x => x.CustomerIds == null);
			}

			// Admin don't require filtering.
			if (license.IsAdmin)
			{
				return input;
			}

			// Only show when no restrictions are in place or restriction is present.
			return input.Where(x => x.CustomerIds == null || x.CustomerIds.Split(" ", StringSplitOptions.None).Any(y => y.Equals(license.Customer.Id, StringComparison.Ordinal)));
		}


		/// <summary>
		/// Adds filtering for the results, only showing components available in the customer's sales region
		/// </summary>
		/// <param name="input">Any collection of Component Models</param>
		/// <param name="applyFiltering">Whether the filtering is applied at all</param>
		/// <param name="license">The user's license</param>
		/// <returns></returns>
		public static IEnumerable<CoreComponent> FilterOnCustomerSalesRegion(this IEnumerable<CoreComponent> input, bool applyFiltering, License license)
		{
			if (!applyFiltering)
			{
				return input;
			}

			// License required.
			if (license is null || license.Customer.SalesRegion.IsNotUsable())
			{
				return input;
			}

			// Admin don't require filtering.
			if (license.IsAdmin)
			{
				return input;
			}

			// Enum.Parse throws if the licence region is not a SalesRegion name or number.
			SalesRegion myEnum = (SalesRegion)Enum.Parse(typeof(SalesRegion), license.Customer.SalesRegion);

			// Components with null SalesRegions are excluded once the filter applies.
			return input.Where(x => x.SalesRegions != null && x.SalesRegions.Contains(myEnum));
		}

		/// <summary>
		/// Adds Case Ordering by Category Sort, Then Sub-Category Sort, Then Component Code
		/// </summary>
		/// <param name="input">A collection of Component Models</param>
		/// <returns></returns>
		public static IEnumerable<CoreComponent> OrderByCategoriesAndCode(this IEnumerable<CoreComponent> input)
		{
			// Null category or sub-category sorts compare as null, which orders before any value.
			return input
				.OrderBy(c => c.Category?.Sort)
				.ThenBy(c => c.SubCategory?.Sort)
				.ThenBy(c => c.Code);
		}
	}
}
