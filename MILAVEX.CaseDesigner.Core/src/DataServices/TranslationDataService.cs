/*
 * Writes translations from an API response into a freshly created user database context, updating
 * rows whose key already exists and inserting the rest inside one transaction, and can also delete
 * every stored translation. Each call creates its own context and disposes it before returning.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MILAVEX.CaseDesigner.Api.Contracts.Response;
using MILAVEX.CaseDesigner.Common;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Data.Entities;
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Core.DataServices
{
	internal class TranslationDataService : ITranslationDataService
	{
		private readonly Func<UserDataModel> _userContext;
		private readonly IMapper _mapper;
		private readonly ILogger _logger;
		public TranslationDataService(Func<UserDataModel> userContext, IMapper mapper, ILogger logger)
		{
			_userContext = userContext;
			_mapper = mapper;
			_logger = logger;
		}
		public async Task<bool> UpdateTranslations(TranslationsResponse translationsResponse)
		{
			// A null response, or a list rejected by IsNotUsable, returns false without creating a
			// context.
			if (translationsResponse is null || translationsResponse.Translations.IsNotUsable())
			{
				return false;
			}
			var userCtx = _userContext();
			try
			{
				var dbContextTransaction = await userCtx.Database.BeginTransactionAsync();
				try
				{
					foreach (var translation in translationsResponse.Translations)
					{
						var entity = _mapper.Map < Translation > (translation);
						var professionalTranslationOnly = userCtx.Translations.FirstOrDefault(x => x.Key == translation.Key);
						if (professionalTranslationOnly is not null)
						{
							// Copying the existing Id keeps SetValues from changing the tracked
							// row's key.
							entity.Id = professionalTranslationOnly.Id;
							userCtx.Entry(professionalTranslationOnly)
									.CurrentValues
									.SetValues(entity);
						}
						else
						{
							await userCtx.AddAsync(entity);
						}
						// Saving happens per item, but nothing is committed until the loop ends;
						// any exception rolls back every item, is logged and returns false.
						await userCtx.SaveChangesAsync();
					}
					await userCtx.Database.CommitTransactionAsync();
				}
				catch (Exception ex)
				{
					await userCtx.Database.RollbackTransactionAsync();
					_logger.Log($"Error in UpdateTranslation User Translations with exception {ex}");
					return false;
				}
			}
			finally
			{
				if (userCtx != null) await userCtx.DisposeAsync();
			}
			return true;
		}
		public async Task<bool> RemoveAll()
		{
			var userCtx = _userContext();
			try
			{
				// Every row is loaded into memory before removal is queued.
				userCtx.RemoveRange(userCtx.Translations.ToList());
				await userCtx.SaveChangesAsync();
				return true;
			}
			finally
			{
				if (userCtx != null) await userCtx.DisposeAsync();
			}
		}
	}
}
