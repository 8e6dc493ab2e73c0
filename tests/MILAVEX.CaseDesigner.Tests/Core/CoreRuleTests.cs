/*
 * Checks core rules without the UI: evaluated template parameters, unit conversions and fraction
 * text, a rack unit input's error state, component JSON round trips, extrusion cutting counts and
 * entity helpers. Evaluator tests each build a fresh container and compare results sorted by name,
 * so only the values are fixed, not their order.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using Prism.Ioc;
using MILAVEX.CaseDesigner.Models;
using Size = MILAVEX.CaseDesigner.Models.Size;

namespace MILAVEX.CaseDesigner.Tests.Core;

/// <summary>
/// xUnit runs the classes of one collection one at a time, so they never use the app services in
/// parallel.
/// </summary>
[Collection(AppServices.Collection)]
public class CoreRuleTests
{
    [Fact]
    public async Task ExpressionEvaluatorResolvesTemplateParametersAndSettingLookups()
    {
        var evaluator = AppServices.Create().Resolve<IExpressionEvaluator>();
        // Depth and Rack build on earlier parameters; with Width 400 and Depth 200, Rack can be
        // 708 only if the settings lookup yields 508.
        var parameters = """
            [{"Name":"Width","Value":400},{"Name":"Depth","Value":"F@Width / 2"},
             {"Name":"Rack","Value":"F@[:Settings[Default19InchWidth]] + Depth"},{"Name":"Code","Value":"S@'PNL-' + Width"}]
            """.ToParameters();

        var result = await evaluator.EvaluateParametersAsync(parameters);

        Assert.Equal(["Code=PNL-400", "Depth=200", "Rack=708", "Width=400"], result.Select(p => $"{p.Name}={p.Value}").Order());
    }

    [Theory]
    [InlineData("F@Width * ")]          // syntax error
    [InlineData("F@Missing * 2")]      // unknown name, never resolves
    public async Task InvalidParameterExpressionIsLeftOutOfTheResult(string expression)
    {
        var evaluator = AppServices.Create().Resolve<IExpressionEvaluator>();
        // The $$ raw string leaves single braces as JSON text and interpolates only
        // {{expression}}.
        var parameters = $$"""[{"Name":"Width","Value":400},{"Name":"Depth","Value":"{{expression}}"}]""".ToParameters();

        var result = await evaluator.EvaluateParametersAsync(parameters);

        // Neither failure throws: the faulty Depth is dropped and Width still comes through.
        Assert.Equal(["Width"], result.Select(p => p.Name));
    }

    [Fact]
    public void LengthWeightAndSizeConvertBetweenUnitSystems()
    {
        // Exact equality needs rounded results: 100 mm is 3.93700787 in, kept as 3.937, and 3.937
        // in is 99.9998 mm, which must come back as exactly 100.
        Assert.Equal(3.937, UnitSets.Length.FromMetric(100, UnitSystem.Imperial));
        Assert.Equal(100, UnitSets.Length.FromMetric(100, UnitSystem.Metric));
        Assert.Equal(100, UnitSets.Length.AsMetric(3.937, UnitSystem.Imperial));
        Assert.Equal(22.046, UnitSets.Weight.FromMetric(10, UnitSystem.Imperial));
        Assert.Equal(32.808, UnitSets.RelativeLength.LengthBased.ToImperial(10));
        var size = new Size(254, 25.4, 0);
        // 254 mm is 10 in and 25.4 mm is 1 in; the round trip must then restore an equal Size.
        Assert.Equal(new Size(10, 1, 0), size.FromMetric(UnitSystem.Imperial));
        Assert.Equal(size, size.FromMetric(UnitSystem.Imperial).AsMetric(UnitSystem.Imperial));
        Assert.Equal(["in", "mm"], [UnitSets.Length.GetAbbreviation(UnitSystem.US), UnitSets.Length.GetAbbreviation(UnitSystem.SI)]);
        // 1 kg/m is 2.20462 lb over 3.28084 ft, about 0.672; per area it is divided by 10.7639
        // ft², about 0.205; and 10 / 3.28084 gives 3.048.
        Assert.Equal(0.672, UnitSets.RelativeWeight.LengthBased.ToImperial(1));   // kg/m -> lbs/ft (was 7.233)
        Assert.Equal(0.205, UnitSets.RelativeWeight.AreaBased.ToImperial(1));     // kg/m² -> lbs/ft² (was 23.73)
        Assert.Equal(3.048, UnitSets.RelativeAmount.LengthBased.ToImperial(10));  // pcs/m -> pcs/ft (was 32.808)
    }

    [Fact]
    public async Task IntegerParameterIsATypedValueThatLaterExpressionsCanUse()
    {
        var evaluator = AppServices.Create().Resolve<IExpressionEvaluator>();
        var parameters = """[{"Name":"Width","Value":400},{"Name":"Half","Value":"I@Width / 2"},{"Name":"Twice","Value":"F@Half * 2"}]""".ToParameters();

        var result = await evaluator.EvaluateParametersAsync(parameters);

        // I@ must store an int, and Twice still evaluates from it to 400.
        Assert.IsType<int>(result.Single(p => p.Name == "Half").Value);
        Assert.Equal(["Half=200", "Twice=400", "Width=400"], result.Select(p => $"{p.Name}={p.Value}").Order());
    }

    [Fact]
    public void RackUnitHeightKeepsTypedOutOfRangeTextWithItsError()
    {
        // ViewModelBase asks for the keyboard shortcut service, whose scan stops at WPF types.
        AppServices.Create(register: r => r.RegisterInstance<IKeyboardShortcutService>(new NoKeyboardShortcuts()));
        var vm = new RackUnitHeightInputViewModel(new RackUnitHeightMenuItem { Title = "Height", MinValue = 40, MaxValue = 200, MinRangeValue = 1, MaxRangeValue = 4 });
        vm.Value = 88.9;

        vm.Text = "500";

        // Text 500 is above MaxValue 200: it stays visible with HasErrors set, while Value keeps
        // its last valid 88.9.
        Assert.Equal(("500", 88.9, true), (vm.Text, vm.Value, vm.HasErrors));
    }

    [Fact]
    public void NegativeImperialFractionsKeepSignAndWholePart()
    {
        // The sign goes before the whole part, values below one show no zero whole part, and -1.9
        // comes out as the whole -2.
        Assert.Equal(["-1 1/2", "-2", "-1/2", "2 1/2"], new[] { -1.5, -1.9, -0.5, 2.5 }.Select(v => v.ToFractions()));
    }

    [Fact]
    public void LegacyKeysAreNotWrittenBackSoAnEditedComponentIdSurvivesReload()
    {
        var components = """[{"UniqueReference":"R1","Code":"OLD-ID"}]""".ToEditedTemplateComponents();
        Assert.Equal("OLD-ID", components.Single().ComponentId);

        components.Single().ComponentId = "NEW-ID";
        // The reload must give NEW-ID, so the written JSON carries the edited ComponentId and not
        // the legacy Code value.
        var reloaded = components.ToJsonString().ToEditedTemplateComponents();

        Assert.Equal("NEW-ID", reloaded.Single().ComponentId);
    }

    /// <summary>
    /// Wraps a CaseComponent with the given id, subcategory (as the category's EnumValue) and view,
    /// Front by default; all of them share ComponentId EXT-1.
    /// </summary>
    private static BlockReference Extrusion(string id, ComponentSubCategory subCategory, CaseView view = CaseView.Front) =>
        new("EXT") { EntityData = new CaseComponent { UniqueReference = id, ComponentId = "EXT-1", CaseView = view, SubCategory = new Category(1) { EnumValue = (int)subCategory } } };

    [Fact]
    public void PiecesCountedInOneSubCategoryAllReachTheMergedCount()
    {
        var entities = new EntityList { Extrusion("E1", ComponentSubCategory.P_mainExtrusion), Extrusion("C1", ComponentSubCategory.Q_extrusionCap), Extrusion("C2", ComponentSubCategory.Q_extrusionCap) };

        var combinations = new ExtrusionCuttingCombinations().CreateFromEntities(entities, "");

        // Three pieces of EXT-1 across two subcategories merge into one item, which must count all
        // three.
        Assert.Equal(3, combinations.Items.Single().Amount);
    }

    [Fact]
    public void EntityHelpersKeepEveryInputAndDirectionsStayUnitLength()
    {
        // (3, -4, 0) has length 5, giving 0.6 and 0.8, with Y positive although the input's Y is
        // negative.
        var direction = new Vector3D(3, -4, 0).NormalizePositive();
        Assert.Equal((0.6, 0.8, 0.0), (direction.X, direction.Y, direction.Z));

        var blocks = new[] { new Block("A"), new Block("B") };
        blocks[0].Entities.Add(Extrusion("E1", ComponentSubCategory.P_mainExtrusion));
        var clones = blocks.CloneWithEntityData();
        Assert.Equal(["A", "B"], clones.Select(b => b.Name));
        // Clones are keyed by block name, and their entity data is copied, not shared.
        Assert.NotSame(blocks[0].Entities[0].EntityData, clones["A"].Entities[0].EntityData);

        IReadOnlyList<Entity> entities = [new Line(Point3D.Origin, new Point3D(10, 0, 0)), Extrusion("E2", ComponentSubCategory.P_mainExtrusion, CaseView.Top)];
        // The Line has no component data and E2 lies in the Top view, so only E2 is returned.
        Assert.Equal(["E2"], entities.GetUserAddedEntitiesByView(CaseView.Top).Select(e => e.Id()));
    }
}
