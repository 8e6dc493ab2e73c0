using System.ComponentModel.DataAnnotations;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents.ViewModels;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using static MILAVEX.CaseDesigner.Tests.Modules.ModuleTestData;

namespace MILAVEX.CaseDesigner.Tests.Modules;

/// <summary>
/// AdditionalComponentsMainViewModel holds its rows in an ObservableCollectionEx, whose constructor enables
/// WPF collection synchronization: it cannot be built here. Its rows and the document service it writes
/// them to are tested.
/// </summary>
[Collection(AppServices.Collection)]
public class AdditionalComponentsTests
{
    [Fact]
    public async Task RowsFromTheCatalogueTotalInTheUnitSystemAndValidOnesAreStoredInTheDocument()
    {
        var app = await CreateAsync();
        SeedCatalogue(app);
        var documents = app.Resolve<IDocumentManagerService>();
        await documents.NewDocumentAsync(1);
        var rail = new AdditionalComponentViewModel(AdditionalComponent.FromCaseComponent((await app.Resolve<ICaseComponentService>().GetAsync("cid-2"))!, 2), UnitSystem.Metric);
        var blank = new AdditionalComponentViewModel(AdditionalComponent.CreateEmpty(), UnitSystem.Metric);

        Assert.Equal(("R-1", 10d), (rail.Code, rail.TotalPrice));
        rail.UpdateUnitSystem(UnitSystem.Imperial);
        Assert.Equal(UnitSets.RelativeLength.LengthBased.GetAbbreviation(UnitSystem.Imperial), rail.UnitLabel);
        Assert.NotEqual(2, rail.Amount);
        Assert.Equal(10, rail.TotalPrice, 2);

        // ValidateRowCommand and the document sync keep only rows that pass these annotations.
        var valid = new[] { rail, blank }.Where(row => Validator.TryValidateObject(row, new ValidationContext(row), null, true)).ToList();
        Assert.Equal([rail], valid);
        documents.SetAdditionalComponents(valid.Select(row => row.GetModel()));
        Assert.Equal([("cid-2", 2d)], documents.ActiveDocument!.AdditionalComponents.Select(c => (c.ComponentId, c.Quantity)));
    }
}
