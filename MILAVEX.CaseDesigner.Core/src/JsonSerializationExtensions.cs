using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Shared Newtonsoft settings used by every conversion in this class, so stored text written here
/// reads back through the same converters.
/// </summary>
public static class JsonSerializationExtensions
{
    public static JsonSerializerSettings GetProjectSerializationSettings()
    {
        return Settings;
    }

    /// <summary>
    /// One instance for the whole process; interface-typed members are read as the concrete class
    /// registered for them, enums are stored as names, and null members are left out of the output.
    /// </summary>
    private static JsonSerializerSettings Settings { get; } = new()
    {
        NullValueHandling = NullValueHandling.Ignore,
        FloatParseHandling = FloatParseHandling.Double,
        Converters =
        {
            new AbstractConverter<TemplateParameter, ITemplateParameter>(),
            new AbstractConverter<TemplateParameters, ITemplateParameters>(),
            new AbstractConverter<ExtendedLookupOption, IExtendedOption>(),
            new AbstractConverter<SimpleLookupOption, IOption>(),
            new AbstractConverter<Document, IDocument>(),
            new AbstractConverter<CaseDesignerFile, ICaseDesignerFile>(),
            new AbstractConverter<DummySettings, ISettings>(),
            new StringEnumConverter(),
            new MenuItemConverter(),
        },
    };

    /// <summary>
    /// A null source gives a fresh T instead of throwing, and so does a JSON "null" literal; any
    /// parse failure is rethrown as InvalidOperationException that carries the input text.
    /// </summary>
    private static T Deserialize<T>(string source) where T: new()
    {
        try
        {
            return source == null ? new T() : JsonConvert.DeserializeObject<T>(source, Settings) ?? new T();
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException($"Something went wrong when deserializing object {source} of type {typeof(T)}", ex);
        }
    }
    
    /// <summary>
    /// Failures are wrapped in InvalidOperationException; output is compact unless indented is
    /// requested.
    /// </summary>
    private static string Serialize(object source, bool indented = false)
    {
        try
        {
            return JsonConvert.SerializeObject(source, indented ? Formatting.Indented : Formatting.None, Settings);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException($"Something went wrong when serializing object {source}", ex);
        }
    }

    #region Deserialize

    /// <summary>
    /// Converts a case component json to a <see cref="TemplateComponent"/>
    /// </summary>
    /// <param name="source">componentXml</param>
    public static List<TemplateComponent> ToTemplateComponentList(this string source)
    {
        return Deserialize<List<TemplateComponent>>(source);
    }

    /// <summary>
    /// Converts a case document json to an <see cref="IDocument"/>
    /// </summary>
    public static IDocument? ToDocument(this string source)
    {
        // Null stays null here, unlike the list readers, which return an empty list.
        return source == null ? null : Deserialize<Document>(source);
    }
    
    /// <summary>
    /// Deserializes to a <see cref="CaseDesignerFile"/>, supporting legacy formats.
    /// </summary>
    public static ICaseDesignerFile? ToCaseDesignerFile(this string source)
    {
        return source == null ? null : Deserialize<CaseDesignerFile>(source);
    }

    /// <summary>
    /// Converts database store string to an <see cref="CaseComponent"/>
    /// </summary>
    /// <param name="source">case component json string</param>
    public static List<CaseComponent> ToCaseComponentList(this string source)
    {
        return Deserialize<List<CaseComponent>>(source);
    }

    public static List<MenuSection> ToMenuSections(this string source)
    {
        return Deserialize<List<MenuSection>>(source);
    }

    public static TemplateParameters ToParameters(this string source)
    {
        return Deserialize<TemplateParameters>(source);
    }

    public static List<ParameterChangeExpression> ToParameterChangeExpressionList(this string source)
    {
        return Deserialize<List<ParameterChangeExpression>>(source);
    }

    /// <summary>
    /// Converts database store string to an object representing the persisted properties of a component.
    /// </summary>
    public static Props ToProps(this string source)
    {
        // Null text gives an empty Props, so callers never get null.
        return source == null ? new Props() : Deserialize<Props>(source);
    }

    /// <summary>
    /// Converts database source string to an object containing tooling shapes
    /// </summary>
    public static ToolShape? ToToolShapes(this string source)
    {
        // Stored as a one-element list (see the ToolShape writer); only the first entry is
        // returned, and an empty list gives null.
        return source == null ? null : Deserialize<List<ToolShape>>(source).FirstOrDefault();
    }

    /// <summary>
    ///  Converts database source model to an object containing component category and subcategory constraints
    /// </summary>
    public static AllowedParents ToAllowedParents(this string source)
    {
        // A record with no value gets the default parents: the Standard category with the Floor
        // and Door subcategories.
        return source == null
            ? new AllowedParents
            {
                Categories = [ComponentCategory.Standard],
                SubCategories = [ComponentSubCategory.Floor, ComponentSubCategory.Door]
            }
            : Deserialize<AllowedParents>(source);
    }

    /// <summary>
    /// Converts database source string to an object containing data for tool attachments and component drilling
    /// </summary>
    public static List<Drilling>? ToDrillings(this string source)
    {
        return source == null ? null : Deserialize<List<Drilling>>(source);
    }

    /// <summary>
    /// Converts database source string to an object containing the parent snap point
    /// </summary>
    public static ParentSnapping? ToParentSnapPoint(this string source)
    {
        if (source == null) return null;
        
        var parentSnapping = Deserialize<ParentSnapping>(source);

        // When OriginY is set, it is rebuilt as a Y-axis snap at that origin, so the stored Y
        // field becomes the axis form when read.
        return !parentSnapping.OriginY.HasValue ? parentSnapping : new ParentSnapping(Axis.YAxis, parentSnapping.OriginY.Value);
    }

    /// <summary>
    /// Converts database source string to a list of sales region codes.
    /// </summary>
    public static List<SalesRegion>? ToSalesRegions(this string source)
    {
        // Null, empty or whitespace text gives an empty list, never null.
        if (!String.IsNullOrWhiteSpace(source))
        {
            var list = new List<SalesRegion>();

            // Split on ';' with blanks dropped and entries trimmed; a code that is not a
            // SalesRegion name becomes the enum default rather than failing. For example, "A; ;B"
            // yields two entries.
            list.AddRange(source.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => (Enum.TryParse<SalesRegion>(s, out var result) ? result : default)));

            return list;
        }
        else
        {
            return new List<SalesRegion>();
        }
    }
    
    public static List<PresetComponent> ToPresetComponents(this string source)
    {
        return Deserialize<List<PresetComponent>>(source);
    }

    public static HashSet<AlteredTemplateComponent> ToEditedTemplateComponents(this string source)
    {
        return Deserialize<HashSet<AlteredTemplateComponent>>(source);
    }
    #endregion Deserialize

    #region Serialize

    /// <summary>
    /// Converts an object of <see cref="PresetComponent"/> to json string for database storage
    /// </summary>
    /// <param name="source"><see cref="PresetComponent"/></param>
    /// <returns>Json string</returns>
    public static string ToJsonString(this List<PresetComponent> source)
    {
        return Serialize(source);
    }

    /// <summary>
    /// Converts <see cref="AlteredTemplateComponent"/> to json string for database storage
    /// </summary>
    public static string ToJsonString(this HashSet<AlteredTemplateComponent> source)
    {
        return Serialize(source);
    }

    /// <summary>
    /// Converts <see cref="TemplateParameters"/> case display context parameters to json string for database storage
    /// </summary>
    public static string ToJsonString(this TemplateParameters source)
    {
        return Serialize(source);
    }

    /// <summary>
    /// Converts an object of <see cref="Props" /> to a json string for database storage.
    /// </summary>
    /// <param name="source"><see cref="Props" /></param>
    public static string ToJsonString(this Props source)
    {
        return Serialize(source);
    }
    /// <summary>
    /// Converts an object of <see cref="Props" /> to an indented json string for viewing and output.
    /// </summary>
    /// <param name="source"><see cref="Props" /></param>
    public static string ToIndentedJsonString(this Props source)
    {
        return Serialize(source, true);
    }

    /// <summary>
    /// Converts an object of <see cref="Drilling" /> to json string for database storage
    /// </summary>
    /// <param name="source">Component's drillings</param>
    public static string ToJsonString(this List<Drilling> source)
    {
        return Serialize(source);
    }

    /// <summary>
    /// Converts an object of <see cref="ToolShape" /> to json string for database storage
    /// </summary>
    public static string ToJsonString(this ToolShape source)
    {
        // Wrapped in a list to match the stored list shape that ToToolShapes reads back.
        return Serialize(new List<ToolShape>() { source });
    }

    /// <summary>
    /// Converts an object of <see cref="ParentSnapping" /> to json string for database storage
    /// </summary>
    public static string ToJsonString(this ParentSnapping? source)
    {
        return Serialize(source);
    }

    /// <summary>
    /// Converts an object of <see cref="AllowedParents" /> to json string for saving to or updating a database record
    /// </summary>
    /// <param name="source">An object of <see cref="AllowedParents" /></param>
    /// <returns>Json string</returns>
    public static string ToJsonString(this AllowedParents source)
    {
        return Serialize(source);
    }

    /// <summary>
    /// Converts an object of <see cref="Size" /> to json string for saving to or updating a database record
    /// </summary>
    /// <param name="source">An object of <see cref="Size" /></param>
    /// <returns>Json string</returns>
    public static string ToJsonString(this Size source)
    {
        return Serialize(source);
    }

    /// <summary>
    /// Converts a list of codes to a semi-colon delimited string for storage in the database.
    /// </summary>
    /// <param name="source">A list of <see cref="SalesRegion" /></param>
    /// <returns>Semi-colon delimited string</returns>
    public static string ToJsonString(this List<SalesRegion> source)
    {
        // Not JSON: the regions are joined by ';' using enum names, matching ToSalesRegions. An
        // empty list gives "".
        return string.Join(';', source.Select(s => s.ToString()));
    }

    /// <summary>
    /// Converts database a <see cref="IDocument"/> to a json string for database storage
    /// </summary>
    public static string ToJsonString(this IDocument source)
    {
        return Serialize(source);
    }

    internal static string ToJsonString(this ICaseDesignerFile source)
    {
        return Serialize(source);
    }

    /// <summary>
    /// Converts a string to a size object.
    /// </summary>
    public static Size ToSize(this string source)
    {
        // Null text gives a default Size instead of null.
        return Deserialize<Size>(source);
    }

    #endregion Serialize
}
