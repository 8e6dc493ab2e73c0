using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.DataServices
{
	/// <summary>
	/// Handles the Presets used by different parts of the application
	/// </summary>
	internal class PresetDataService : IPresetDataService
	{
		private readonly Func<UserDataModel> _userContext;
		private readonly IComponentDataService _componentDataService;

		/// <summary>
		/// System Constructor.
		/// </summary>
		public PresetDataService(Func<UserDataModel> userContext, IComponentDataService componentDataService)
		{
			_userContext = userContext;
			_componentDataService = componentDataService;
		}

		/// <summary>
		/// Updates the existing preset name
		/// </summary>
		public async Task<bool> RenamePresetAsync(int id, string title)
		{
			await using UserDataModel userCtx = _userContext();

			try
			{
				// ExecuteUpdateAsync writes straight to the database without loading or tracking
				// the row; zero affected rows means no preset had this id.
				int result = await userCtx.Presets
					.Where(x => x.Id == id)
					.ExecuteUpdateAsync(x => x.SetProperty(x => x.Title, title));

				// Any exception is swallowed and reported as false, same as a missing id.
				return result > 0;
			}
			catch (Exception)
			{
				// Who knows what could go wrong here.
			}

			return false;
		}

		/// <summary>
		/// Save the layout for a new or existing layout of a preset with a given display context (such as option or layout)
		/// </summary>
		public async Task<Preset> SaveAsync(Preset preset)
		{
			await using UserDataModel userCtx = _userContext();

			try
			{
				var presetEntityValue = preset.ToEntity();
				if (presetEntityValue == null)
				{
					// A null entity from ToEntity leaves the preset unsaved and returns it
					// unchanged.
					return preset;
				}

				// Attempt to find the entity in the database
				Data.Entities.Preset? existingEntity = preset.Id > 0
					? await userCtx.Presets.FindAsync(preset.Id)
					: null;

				// Ids of zero or below, or ids not found, are inserted as new rows, so a stale id
				// creates a new preset rather than failing.
				if (existingEntity != null)
				{
					// Update the tracked entity with the new values
					userCtx.Entry(existingEntity).CurrentValues.SetValues(presetEntityValue);
				}
				else
				{
					// Attach as a brand-new entity
					await userCtx.AddAsync(presetEntityValue);
				}

				// SaveChangesAsync fills the generated Id into presetEntityValue, which the
				// returned copy then carries; on zero changes or an exception the input is
				// returned as is.
				int result = await userCtx.SaveChangesAsync();
				if (result > 0)
				{
					// Return existing values with the new id added.
					return preset with { Id = presetEntityValue.Id };
				}
			}
			catch (Exception)
			{
				// Who knows what could go wrong here.
			}

			// Return unchanged preset values.
			return preset;
		}

		/// <summary>
		/// Removes an existing Preset Row
		/// </summary>
		public async Task<bool> RemoveAsync(int id)
		{
			await using UserDataModel userCtx = _userContext();

			// Unlike rename and save, exceptions here reach the caller.
			int result = await userCtx.Presets
				.Where(x => x.Id == id)
				.ExecuteDeleteAsync();

			return result > 0;
		}

		/// <summary>
		/// Retrieves an individual preset through the presets Id
		/// </summary>
		public async Task<Preset?> GetByIdAsync(int id)
		{
			await using UserDataModel userCtx = _userContext();

			var result = await userCtx.Presets.FindAsync(id);
			if (result == null)
			{
				return null;
			}

			Preset returnValue = result.ToModel();
			// Component ids are repaired before parameter codes are converted; each step saves the
			// preset when it changes anything, so a load can write to the database.
			returnValue = await UpdateMissingComponentIds(returnValue);
			return await ConvertComponentCodeParametersToComponentId(returnValue);
		}

		/// <summary>
		/// Retrieves existing list of presets based on the current display context and template Id
		/// The same template Id can be used on Case layout context and maintain different presets.
		/// </summary>
		public async Task<List<Preset>> GetByDisplayContextAndTemplateIdAsync(string displayContext, int templateId)
		{
			await using UserDataModel userCtx = _userContext();

			var results = await userCtx.Presets
				.AsNoTracking()
				.Where(x => x.DisplayContext == displayContext && x.TemplateId == templateId)
				.ToListAsync();

			// Presets returned by this list are not passed through the id and code repair done in
			// GetByIdAsync.
			if (results.Count == 0)
			{
				return [];
			}

			List<Preset> presetList = [];
			presetList.AddRange(results.Select(x => x.ToModel()));
			return presetList;
		}

		// Presets refer to components by their Id, but not the component Code, this means most recent vs expected older component versions can be mixed up if a component is updated
		// It will be less common but you can also mix and match between master and user components, which again can be matched to the wrong versions or missing component errors.
		// This step will look at case preset component children and if a match is made by Code but not by the Id, it will fix the component id reference to help match the old presets'
		// selections against the correct component
		private async Task<Preset> UpdateMissingComponentIds(Preset preset)
		{
			List<PresetComponent> newPresetComponents = [];
			bool anyComponentIdSet = false;

			foreach (PresetComponent presetComponent in preset.PresetComponents)
			{
				// Only components whose id is not usable are looked up by code; a usable but
				// outdated id is kept.
				if (presetComponent.ComponentId.IsNotUsable())
				{
					Component? result = await _componentDataService.GetAsync(presetComponent.Code);
					if (result is not null)
					{
						newPresetComponents.Add(presetComponent with { ComponentId = result.ComponentId });
						anyComponentIdSet = true;
						continue;
					}
				}

				newPresetComponents.Add(presetComponent);
			}

			// These items are changed in place on the preset's own objects, and this alone does
			// not set anyComponentIdSet or trigger a save.
			foreach (var atc in preset.AlteredTemplateComponents)
			{
				var returnValue = await _componentDataService.GetAsync(atc.ComponentId);
				atc.ComponentId = returnValue?.ComponentId ?? atc.ComponentId;
			}

			if (anyComponentIdSet)
			{
				// The save includes the in-place changes to AlteredTemplateComponents along with
				// the new component list.
				var updatedPreset = await SaveAsync(preset with { PresetComponents = newPresetComponents });
				return updatedPreset;
			}

			return preset;
		}

		// Parameters in presets are typed to the parameters in the template by their name. Parameters that refer to components can do so
		// either by CODE or by COMPONENT ID. This step ensures that a code parameter is converted to the ComponentId value if possible.
		private async Task<Preset> ConvertComponentCodeParametersToComponentId(Preset preset)
		{
			TemplateParameters newPresetParameters = [];
			bool anyComponentCodeParameterConverted = false;

			foreach (ITemplateParameter parameter in preset.Parameters)
			{
				// Any parameter whose name contains CODE in any case is treated as a component
				// reference, e.g. "FrameCode".
				if (parameter.Name.Contains("CODE", StringComparison.OrdinalIgnoreCase))
				{
					// A null value becomes an empty string and is still passed to the lookup.
					string parameterValue = parameter.Value?.ToString() ?? string.Empty;
					Component? result = await _componentDataService.GetAsync(parameterValue);
					// Skipping values already equal to the component id avoids a save on every
					// load.
					if (result is not null && result.ComponentId != parameterValue)
					{
						newPresetParameters.Add(parameter.CloneWithExplicitValue(result.ComponentId));
						anyComponentCodeParameterConverted = true;
						continue;
					}
				}

				newPresetParameters.Add(parameter);
			}

			if (anyComponentCodeParameterConverted)
			{
				var updatedPreset = await SaveAsync(preset with { Parameters = newPresetParameters });
				return updatedPreset;
			}

			return preset;
		}
	}
}
