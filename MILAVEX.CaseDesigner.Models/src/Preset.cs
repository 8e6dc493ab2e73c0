/*
 * Bundles a preset's identity, components, template parameters and altered template components;
 * record equality compares those collections by reference.
 */
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Models;

public record Preset(
    int Id,
    string Title,
    List<PresetComponent> PresetComponents,
    TemplateParameters Parameters,
    string DisplayContext,
    int TemplateId,
    HashSet<AlteredTemplateComponent> AlteredTemplateComponents
);
