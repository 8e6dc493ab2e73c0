/*
 * Holds a category loaded from JSON, with an optional parent id for nesting under another category
 * and a sort value. Newtonsoft.Json rejects input without id, description or enumValue. adminOnly
 * and sort must also appear, but they may be null.
 */
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Models;
public record Category
{
    [JsonProperty("id", Required = Required.Always)]
    public int Id { get; init; }
    [JsonProperty("description", Required = Required.Always)]
    public string Description { get; init; }
    [JsonProperty("enumValue", Required = Required.Always)]
    public int EnumValue { get; init; } = 0;
    [JsonProperty("parentCategoryId")]
    public int? ParentCategoryId { get; init; } = null;
    [JsonProperty("adminOnly", Required = Required.AllowNull)]
    public bool AdminOnly { get; init; } = false;
    [JsonProperty("sort", Required = Required.AllowNull)]
    public int Sort { get; init; } = 0;
    /// <summary>
    /// Newtonsoft.Json calls this constructor. A JSON null for adminOnly or sort becomes false or 0
    /// before the public constructor runs, so "sort": null gives Sort 0.
    /// </summary>
    [JsonConstructor]
    private Category(int Id, string Description, int EnumValue, int? ParentCategoryId, bool? AdminOnly, int? Sort)
        : this(Id, Description, EnumValue, ParentCategoryId, AdminOnly ?? false, Sort ?? 0)
    {
    }
    public Category(int Id, string Description, int EnumValue, int? ParentCategoryId, bool AdminOnly, int Sort)
    {
        this.Id = Id;
        this.Description = Description;
        this.EnumValue = EnumValue;
        this.ParentCategoryId = ParentCategoryId;
        this.AdminOnly = AdminOnly;
        this.Sort = Sort;
    }
    /// <summary>
    /// Builds a placeholder with Description "Undefined". The other properties keep their
    /// initializers: EnumValue 0, no parent, AdminOnly false and Sort 0.
    /// </summary>
    public Category(int id)
    {
        this.Id = id;
        this.Description = "Undefined";
    }
    /// <summary>
    /// Lets callers unpack all six values positionally, in the same order as the public
    /// constructor.
    /// </summary>
    public void Deconstruct(out int Id, out string Description, out int EnumValue, out int? ParentCategoryId, out bool AdminOnly, out int Sort)
    {
        Id = this.Id;
        Description = this.Description;
        EnumValue = this.EnumValue;
        ParentCategoryId = this.ParentCategoryId;
        AdminOnly = this.AdminOnly;
        Sort = this.Sort;
    }
}
