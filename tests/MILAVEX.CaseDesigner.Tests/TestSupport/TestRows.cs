using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Models;
using Entities = MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Tests.TestSupport;

/// <summary>Local database rows that tests of several areas seed.</summary>
public static class TestRows
{
    /// <summary>A category (ComponentCategory or ComponentSubCategory) named after its value and sorted by its id.</summary>
    public static Entities.Category Category(int id, Enum value)
    {
        var entity = Entities.Category.Create(id, sort: id);
        (entity.Description, entity.EnumValue) = (value.ToString(), Convert.ToInt32(value));
        return entity;
    }

    /// <summary>Template 1, whose component source takes the component code and sizes from its parameters: panel PNL-1 (10, 2 kg) with latch LAT-1 (4, 0.5 kg).</summary>
    public static void SeedTemplate(AppServices app)
    {
        using var db = app.Resolve<CaseDesignerModel>();
        db.Categories.AddRange(Category(1, ComponentCategory.Panels), Category(2, ComponentCategory.Latches));
        db.Components.Add(new Entities.Component(1, "PNL-1", true, "comp-pnl-1", weight: 2, defaultbaseprice: 10) { CategoryId = 1, SubCategoryId = 1 });
        db.Components.Add(new Entities.Component(2, "LAT-1", true, "comp-lat-1", weight: 0.5, defaultbaseprice: 4) { CategoryId = 2, SubCategoryId = 2 });
        db.Templates.Add(new Entities.Template("Case")
        {
            Id = 1,
            Parameters = """[{"Name":"Width","Value":400},{"Name":"Depth","Value":"F@Width / 2"},{"Name":"Panel","Value":"S@'PNL-1'"}]""",
            Components = """[{"code":"S@Panel","UniqueReference":"front","ParentReference":"Front","Size":{"X":"F@Width","Y":"F@Depth","Z":3}},{"code":"LAT-1","UniqueReference":"latch","ParentReference":"front"}]""",
        });
        db.SaveChanges();
    }
}
