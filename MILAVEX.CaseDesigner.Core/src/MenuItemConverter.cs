/*
 * Reads polymorphic IMenuItem JSON by loading each object, choosing a concrete menu item class
 * from its MenuItemType field, and letting the serializer fill that instance's properties. Writing
 * needs no type mapping, so the value goes straight to the serializer. It is one of the converters
 * in the shared project serialization settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

internal class MenuItemConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(IMenuItem);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? value, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            if (ReflectionHelpers.IsNullableType(objectType)) return null;
            throw new JsonSerializationException("Cannot convert null value to " + objectType.Name +
                                                 ", because it is not a nullable type.");
        }

        JObject jsonObject = JObject.Load(reader);

        // A missing MenuItemType property throws, while a property that is present but null falls
        // back to None below.
        var menuTypeString = (jsonObject["MenuItemType"] ??
                   throw new InvalidOperationException("Parse error while parsing menu item type in json")).Value<string>();

        menuTypeString ??= MenuItemType.None.ToString();

        // Enum.Parse throws on a name that is not a MenuItemType member, so an unknown name fails
        // instead of mapping to null.
        var menuType = Enum.Parse<MenuItemType>(menuTypeString);

        // Some types share a class and pass their type to its constructor: DropdownInput and
        // SelectGridInput both create a GridMenuItem, and ItemGridInput uses the parameterless
        // GridMenuItem constructor. None and any unlisted type give null.
        IMenuItem? menuItem = menuType switch
        {
            MenuItemType.NumberInput => new NumericMenuItem(),
            MenuItemType.TextInput => new TextMenuItem(),
            MenuItemType.LabelInput => new TextMenuItem(MenuItemType.LabelInput),
            MenuItemType.DropdownInput => new GridMenuItem(MenuItemType.DropdownInput),
            MenuItemType.RackUnitHeightInput => new RackUnitHeightMenuItem(),
            MenuItemType.SelectGridInput => new GridMenuItem(MenuItemType.SelectGridInput),
            MenuItemType.ItemGridInput => new GridMenuItem(),
            MenuItemType.CheckInput => new CheckMenuItem(),
            _ => null
        };

        // When menuItem is null, the JSON is populated into a throwaway object and the method
        // returns null.
        serializer.Populate(jsonObject.CreateReader(), menuItem ?? new object());

        return menuItem;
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
