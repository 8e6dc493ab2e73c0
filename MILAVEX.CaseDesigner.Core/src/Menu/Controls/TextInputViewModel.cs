namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
/// Text values are stored without validation; every change is pushed to the parameter.
/// </summary>
public class TextInputViewModel(TextMenuItem menuItem) : InputViewModelBase<string>(menuItem)
{
    /// <summary>
    /// Value for the given input menu item.
    /// </summary>
    public override string Value
    {
        get => _value;
        set => UpdateParameterValue(ref _value, value);
    }
}
