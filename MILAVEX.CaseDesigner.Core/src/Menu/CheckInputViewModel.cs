/*
 * Boolean menu input whose changes are written to the bound document parameter through the base
 * class.
 */
namespace MILAVEX.CaseDesigner.Core.Menu;

public class CheckInputViewModel : InputViewModelBase<bool>
{
    public CheckInputViewModel(IMenuItem menuItem) : base(menuItem)
    {
    }

    public override bool Value
    {
        get => _value;
        set => UpdateParameterValue(ref _value, value);
    }
}
