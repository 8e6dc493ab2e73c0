/*
 * Maps model components and categories to the lookup option types used by menus. A null input
 * gives an empty option instead of null, so callers always receive an object.
 */
using MILAVEX.CaseDesigner.Core.Menu;
using Category = MILAVEX.CaseDesigner.Models.Category;

namespace MILAVEX.CaseDesigner.Core;

public static class MenuModelingExtensions
{
    public static ExtendedLookupOption ToExtendedLookupOption(this MILAVEX.CaseDesigner.Models.Component? component)
    {
        return component == null 
            ? new ExtendedLookupOption() 
            : new ExtendedLookupOption()
            {
                Id = component.Id, 
                Category = component.CategoryType,
                Code = component.Code,
                Thumb = component.Thumb?.Content,
                Title = component.Description, 
                SubCategory = component.SubCategoryType,
                MaxAllowed = component.MaxAllowed,
                IsUserComponent = component.IsUserComponent,
                ComponentId = component.ComponentId,
                Keywords = component.CustomKeywords
            };
    }

    public static SimpleLookupOption ToSimpleLookupOption(this Category? category)
    {
        return category == null 
            ? new SimpleLookupOption()
            : new SimpleLookupOption() { Code = category.Id.ToString(), Title = category.Description };
    }
}
