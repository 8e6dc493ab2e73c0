/*
 * Lets Json.NET read a value declared as the abstract type TAbstract by deserializing the concrete
 * TReal in its place, while writing hands the value straight back to the serializer.
 */
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Core;

public class AbstractConverter<TReal, TAbstract> : JsonConverter where TReal : TAbstract
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(TAbstract);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? value, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            // A JSON null gives null only when the target type is nullable; otherwise it throws.
            if (ReflectionHelpers.IsNullableType(objectType)) return null;
            throw new JsonSerializationException("Cannot convert null value to " + objectType.Name);
        }

        // CanConvert matches TAbstract by exact type only, so asking for TReal here does not send
        // the read back into this converter.
        return serializer.Deserialize<TReal>(reader);
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value is null)
        {
            writer.WriteNull();
            return;
        }

        serializer.Serialize(writer, value);
    }
}
