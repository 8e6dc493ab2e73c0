/*
 * Records one change to a template component, keyed by UniqueReference, and on JSON load maps
 * older property names onto the current fields.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MILAVEX.CaseDesigner.Models;

#pragma warning disable CS0618

public class AlteredTemplateComponent
{
    public string UniqueReference { get; set; } = string.Empty;
    public string ComponentId { get; set; } = string.Empty;
    public string DisplayContext { get; set; } = string.Empty;
    public VectorRotation? VectorRotation { get; set; }

    public AlteredTemplateComponentAction Action { get; set; }

    /// <summary>
    ///     Используется только для десериализации данных,
    ///     полученных из компонентов с сервера, которые могут
    ///     содержать удаленные поля. Эти поля не нужны и затираются при сериализации.
    /// </summary>
    [JsonExtensionData(WriteData = false)]
    private readonly Dictionary<string, JToken> _additionalData = [];

    public AlteredTemplateComponent() { }

    /// <summary>
    /// displayContext and vectorRotation are optional, and Action defaults to Update.
    /// </summary>
    public AlteredTemplateComponent(string uniqueReference, string componentId,
        VectorRotation? vectorRotation = null, string? displayContext = null,
        AlteredTemplateComponentAction type = AlteredTemplateComponentAction.Update)
    {
        UniqueReference = uniqueReference;
        ComponentId = componentId;
        DisplayContext = displayContext;
        VectorRotation = vectorRotation;
        Action = type;
    }

    /// <summary>
    /// Newtonsoft calls this after all properties are read, and unknown names have been collected
    /// into _additionalData. So a legacy "Code" value overrides ComponentId, and
    /// "TemplateComponentId" overrides UniqueReference, whenever they are present.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext context)
    {
        if (_additionalData.GetValueOrDefault("Code") is { } componentId)
            ComponentId = componentId.ToString();

        if (_additionalData.GetValueOrDefault("TemplateComponentId") is { } uniqueReference)
            UniqueReference = uniqueReference.ToString();
    }
}
