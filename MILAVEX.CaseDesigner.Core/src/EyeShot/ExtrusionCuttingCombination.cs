/*
 * Holds one line of the extrusion cutting list: the main extrusion's identity, an optional
 * opposite extrusion, cutting data built from the main extrusion's Tag, the names of the views it
 * appears in, and a piece count. Instances come from Create. The owning collection compares them
 * with IsEqual and, on a match, folds the new one into the existing one through IncreaseAmount and
 * UpdateViews.
 */
namespace MILAVEX.CaseDesigner.Core.EyeShot;

using MILAVEX.CaseDesigner.Models;

/// <summary>
/// First step in the ExtrusionCuttingProcess,
/// a data structure that contains the cutted amounts by combination of extrusions,
/// in this type and order: mainExtrusion then possible related extrusionCode
/// </summary>
public record ExtrusionCuttingCombination
{
    private string _mainExtrusionCode = string.Empty;
    private string _mainExtusionComponentId = string.Empty;
    private string _mainExtrusionId = string.Empty;
    private string _mainExtrusionDescription = string.Empty;
    private string _oppositeExtrusionCode = string.Empty;
    private string _oppositeExtusionComponentId = string.Empty;
    private string _oppositeExtrusionId = string.Empty;
    private string _oppositeExtrusionDescription = string.Empty;
    private ExtrusionCuttingInfo _cuttingInfo;
    private string _viewsString = string.Empty;
    /// <summary>
    /// Starts at 1 so a freshly created combination counts as one piece; merging adds this value to
    /// the matched entry.
    /// </summary>
    private int _amount = 1;

    public ExtrusionCuttingCombination() { }

    /// <summary>
    /// Only this setter and the next are public; the other values are set through Create.
    /// </summary>
    public string MainExtrusionCode { get => _mainExtrusionCode; set => _mainExtrusionCode = value; }
    public string MainExtrusionComponentId { get => _mainExtusionComponentId; set => _mainExtusionComponentId = value; }
    public string MainExtrusionId { get => _mainExtrusionId; private set => _mainExtrusionId = value; }
    public string MainExtrusionDescription { get => _mainExtrusionDescription; private set => _mainExtrusionDescription = value; }
    public string OppositeExtrusionCode { get => _oppositeExtrusionCode; private set => _oppositeExtrusionCode = value; }
    public string OppositeExtrusionComponentId { get => _oppositeExtusionComponentId; private set => _oppositeExtusionComponentId = value; }
    public string OppositeExtrusionId { get => _oppositeExtrusionId; private set => _oppositeExtrusionId = value; }
    public string OppositeExtrusionDescription { get => _oppositeExtrusionDescription; private set => _oppositeExtrusionDescription = value; }
    public ExtrusionCuttingInfo CuttingInfo { get => _cuttingInfo; private set => _cuttingInfo = value; }
    public string ViewsString { get => _viewsString; private set => _viewsString = value; }

    public int Amount { get => _amount; private set => _amount = value; }

    /// <summary>
    /// Without an opposite extrusion every opposite field is an empty string, so such combinations
    /// still compare by component id. First throws if the main extrusion's CaseView matches no
    /// declared CaseView constant.
    /// </summary>
    public static ExtrusionCuttingCombination Create(CaseComponent mainExtrusion, CaseComponent? oppositeExtrusion)
        => new ExtrusionCuttingCombination
        {
            MainExtrusionCode = mainExtrusion.Code,
            MainExtrusionComponentId = mainExtrusion.ComponentId,
            MainExtrusionId = mainExtrusion.UniqueReference,
            MainExtrusionDescription = mainExtrusion.Description,
            OppositeExtrusionCode = oppositeExtrusion?.Code ?? string.Empty,
            OppositeExtrusionComponentId = oppositeExtrusion?.ComponentId ?? string.Empty,
            OppositeExtrusionId = oppositeExtrusion?.UniqueReference ?? string.Empty,
            OppositeExtrusionDescription = oppositeExtrusion?.Description ?? string.Empty,
            CuttingInfo = ExtrusionCuttingInfo.Create(mainExtrusion.Tag),
            // The view's declared name: other names share the views' values, so ToString may
            // give one of those.
            ViewsString = typeof(CaseView).GetFields().First(x => x.IsLiteral && Equals(x.GetValue(null), mainExtrusion.CaseView)).Name
        };

    /// <summary>
    /// Raised by the owning collection, by the pieces it counts, each time an equal combination
    /// is found.
    /// </summary>
    public void IncreaseAmount(int amount) => Amount += amount;

    /// <summary>
    /// Contains is a substring test on the whole text, so a name already inside it, even as part of
    /// a longer name, is not added again. For example, "Top" plus "Front" gives "Top", a line
    /// break, then "Front".
    /// </summary>
    public void UpdateViews(string viewString)
    {
        if (!ViewsString.Contains(viewString))
            ViewsString += $"{Environment.NewLine}{viewString}";
    }
    /// <summary>
    /// Codes, unique ids, descriptions, views and Amount are ignored, so the same component cut the
    /// same way in different views merges into one line. Cutting info is compared by its ToString
    /// text, and two null infos match.
    /// </summary>
    public bool IsEqual(ExtrusionCuttingCombination other)
        => MainExtrusionComponentId == other.MainExtrusionComponentId &&
            OppositeExtrusionComponentId == other.OppositeExtrusionComponentId &&
            CuttingInfo?.ToString() == other.CuttingInfo?.ToString();
}
