/*
 * Describes a category with an enum value, an optional parent category id, an admin-only flag, a
 * sort order and a last-modified stamp.
 */
namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class CategoryResponse
{
    public int Id {get;init;}
    public string Description {get;init;} = "";
    public int EnumValue {get;init;}
    public int? ParentCategoryId {get;init;}
    public long LastModifiedStamp {get;init;}

    public bool AdminOnly { get; init; }
    
    public int Sort { get; init; }
}
