// Stand-in for the QLM licence server client (QlmLicenseLib): product properties kept and serialized in a plain JSON form of this stand-in's own.
using System.Text.Json;

namespace QlmLicenseLib;

public interface IQlmProductProperty
{
    object PropValue { get; }
}

public record QlmProductProperty(string Guid, string Group, string Name, string Type, string Description, string Value) : IQlmProductProperty
{
    public object PropValue => Value;
}

public class QlmProductProperties
{
    private readonly List<QlmProductProperty> _properties;

    public QlmProductProperties() => _properties = [];

    public QlmProductProperties(string json) => _properties = JsonSerializer.Deserialize<List<QlmProductProperty>>(json) ?? [];

    public void AddProductProperty(string guid, string group, string name, string type, string description, string value)
        => _properties.Add(new QlmProductProperty(guid, group, name, type, description, value));

    public IQlmProductProperty GetProperty(string group, string name) => _properties.FirstOrDefault(x => x.Group == group && x.Name == name);

    public string Serialize() => JsonSerializer.Serialize(_properties);
}
