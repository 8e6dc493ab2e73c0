using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using Prism.Ioc;
using Prism.Regions;
using Entities = MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Tests.Modules;

/// <summary>
/// Region manager that keeps each navigation request and reports it done: the stand-in's regions build
/// and wire WPF views, which cannot load here. <see cref="Arrive"/> does what a region does with the
/// view model of the view it shows.
/// </summary>
internal sealed class RecordingRegionManager : IRegionManager
{
    public List<(string Region, string Source, NavigationParameters? Parameters)> Requests { get; } = [];
    public IDictionary<string, Region> Regions { get; } = new Dictionary<string, Region>();

    public IRegionManager RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback, NavigationParameters? navigationParameters)
    {
        Requests.Add((regionName, source, navigationParameters));
        navigationCallback(new NavigationResult(Context(navigationParameters), true));
        return this;
    }

    public IRegionManager RegisterViewWithRegion(string regionName, Type viewType) => this;

    public static NavigationContext Context(NavigationParameters? parameters = null) =>
        new("ContentRegion", new Uri("View", UriKind.Relative), parameters ?? new NavigationParameters());

    public static void Arrive(object viewModel, NavigationParameters? parameters = null) =>
        ((INavigationAware)viewModel).OnNavigatedTo(Context(parameters));
}

internal static class ModuleTestData
{
    /// <summary>The app's services with view models buildable, navigation recorded in <paramref name="regions"/> when given.</summary>
    public static Task<AppServices> CreateAsync(RecordingRegionManager? regions = null, Action<IContainerRegistry>? register = null) =>
        AppServices.CreateAsync(register: r =>
        {
            r.RegisterInstance<IKeyboardShortcutService>(new NoKeyboardShortcuts());
            if (regions is not null) r.RegisterInstance<IRegionManager>(regions);
            register?.Invoke(r);
        });

    /// <summary>Waits for work the view models start without awaiting it.</summary>
    public static async Task Until(Func<bool> condition)
    {
        bool Holds() { try { return condition(); } catch (Exception) { return false; } }
        for (var i = 0; i < 200 && !Holds(); i++) await Task.Delay(25);
        Assert.True(Holds());
    }

    /// <summary>Catalogue (category 1, subcategory 2): panel P-1 (cid-1, 10 a piece), handle rail R-1 (cid-2, 5 a metre) and template 1 holding one P-1.</summary>
    public static void SeedCatalogue(AppServices app)
    {
        using var db = app.Resolve<CaseDesignerModel>();
        var (category, subCategory) = (Entities.Category.Create(1, sort: 1), Entities.Category.Create(2, sort: 1));
        (category.Description, category.EnumValue, subCategory.Description, subCategory.EnumValue) = ("Panels", (int)ComponentCategory.Panels, "Boards", 0);
        db.Categories.AddRange(category, subCategory);
        db.Components.Add(Component(1, "P-1", "cid-1", ComponentCalculationUnit.Item, 10));
        db.Components.Add(Component(2, "R-1", "cid-2", ComponentCalculationUnit.Length, 5));
        db.Templates.Add(new Entities.Template("Case")
        {
            Id = 1,
            Parameters = """[{"Name":"Width","Value":400}]""",
            Components = """[{"code":"P-1","UniqueReference":"front","ParentReference":"Front"}]""",
        });
        db.SaveChanges();
    }

    private static Entities.Component Component(int id, string code, string componentId, ComponentCalculationUnit unit, double price)
    {
        var entity = Entities.Component.Create(id, code, true, componentId, calculationunit: (int)unit, defaultbaseprice: price);
        (entity.Description, entity.CategoryId, entity.SubCategoryId) = (code + " description", 1, 2);
        return entity;
    }
}
