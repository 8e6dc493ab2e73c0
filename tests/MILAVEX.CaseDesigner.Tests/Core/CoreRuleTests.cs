using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using Size = MILAVEX.CaseDesigner.Models.Size;

namespace MILAVEX.CaseDesigner.Tests.Core;

[Collection(AppServices.Collection)]
public class CoreRuleTests
{
    [Fact]
    public async Task ExpressionEvaluatorResolvesTemplateParametersAndSettingLookups()
    {
        var evaluator = AppServices.Create().Resolve<IExpressionEvaluator>();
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
        var parameters = $$"""[{"Name":"Width","Value":400},{"Name":"Depth","Value":"{{expression}}"}]""".ToParameters();

        var result = await evaluator.EvaluateParametersAsync(parameters);

        Assert.Equal(["Width"], result.Select(p => p.Name));
    }

    [Fact]
    public void LengthWeightAndSizeConvertBetweenUnitSystems()
    {
        Assert.Equal(3.937, UnitSets.Length.FromMetric(100, UnitSystem.Imperial));
        Assert.Equal(100, UnitSets.Length.FromMetric(100, UnitSystem.Metric));
        Assert.Equal(100, UnitSets.Length.AsMetric(3.937, UnitSystem.Imperial));
        Assert.Equal(22.046, UnitSets.Weight.FromMetric(10, UnitSystem.Imperial));
        Assert.Equal(32.808, UnitSets.RelativeLength.LengthBased.ToImperial(10));
        var size = new Size(254, 25.4, 0);
        Assert.Equal(new Size(10, 1, 0), size.FromMetric(UnitSystem.Imperial));
        Assert.Equal(size, size.FromMetric(UnitSystem.Imperial).AsMetric(UnitSystem.Imperial));
        Assert.Equal(["in", "mm"], [UnitSets.Length.GetAbbreviation(UnitSystem.US), UnitSets.Length.GetAbbreviation(UnitSystem.SI)]);
    }
}
