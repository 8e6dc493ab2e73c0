/*
 * Converts domain models into database entities. Nested collections and whole files are turned
 * into JSON strings through the ToJsonString extensions, so each one fits a single column. Both
 * methods return null for a null input.
 */
using MILAVEX.CaseDesigner.Data.Entities;
using Entities = MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Core;

internal static class ModelToEntityMappingExtensions
{
    /// <summary>
    /// Converts a <see cref="Models.Preset"/> to a <see cref="Entities.Preset"/>
    /// </summary>
    /// <param name="presetModel">The source presetModel or null</param>
    internal static Entities.Preset? ToEntity(this Models.Preset presetModel)
    {
        if (presetModel != null)
        {
            return new Entities.Preset()
            {
                Title = presetModel.Title,
                Id = presetModel.Id,
                PresetComponents = presetModel.PresetComponents.ToJsonString(),
                Parameters = presetModel.Parameters.ToJsonString(),
                DisplayContext = presetModel.DisplayContext,
                TemplateId = presetModel.TemplateId,
                AlteredTemplateComponents = presetModel.AlteredTemplateComponents.ToJsonString()
            };
        }
        else
        {
            return null;
        }
    }

    internal static Entities.TemplateOverride? ToTemplateOverrideEntity(this ICaseDesignerFile caseDesignerFile)
    {
        if (caseDesignerFile != null)
        {
            return new Entities.TemplateOverride()
            {
                TemplateId = caseDesignerFile.Document.TemplateId,
                Document = caseDesignerFile.ToJsonString(),
            };
        }
        else
        {
            return null;
        }
    }
}
