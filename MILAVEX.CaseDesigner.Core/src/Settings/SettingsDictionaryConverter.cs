/*
 * Newtonsoft converter that turns a JSON object keyed by settings class name into settings
 * objects. For each key, it finds the registered object with that ClassName, resolves an instance
 * of its type from the Prism container, and populates that instance from the JSON value.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.Settings;

internal class SettingsDictionaryConverter : JsonConverter<Dictionary<string, ISettings>>
{
    private readonly List<ISettings> _settings;

    public SettingsDictionaryConverter(IEnumerable<ISettings> settings)
    {
        _settings = new List<ISettings>();
        _settings.AddRange(settings);
    }
    public override Dictionary<string, ISettings> ReadJson(JsonReader reader, Type objectType, Dictionary<string, ISettings>? existingValue, bool hasExistingValue,
        JsonSerializer serializer)
    {
        JObject jsonObject = JObject.Load(reader);
        Dictionary<string, ISettings> resultDict = new();

        foreach (JProperty jProp in jsonObject.Properties())
        {
            // Keys that match no registered class are skipped, so stale entries in a stored file
            // are ignored rather than failing the load.
            var type = _settings.FirstOrDefault(x => x.ClassName == jProp.Name)?.ClassType;
            if (type is null) continue;
            var settingsObj = ContainerLocator.Container.Resolve(type) as ISettings;
            if (settingsObj is null) continue;
            // Populate uses the outer serializer settings, so JSON nulls are ignored and absent
            // properties keep the instance's values.
            serializer.Populate(jProp.Value.CreateReader(), settingsObj);
            resultDict.Add(jProp.Name, settingsObj);
        }

        return resultDict;
    }

    public override void WriteJson(JsonWriter writer, Dictionary<string, ISettings>? value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, value);
    }
}
