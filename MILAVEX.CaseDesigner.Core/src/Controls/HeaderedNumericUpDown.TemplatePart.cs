/*
 * Binds the MahApps NumericUpDown template part to this control and relays validation errors from
 * the source of the bound value. Once the part has loaded, button visibility and unit-converted
 * limits are pushed to it, and a unit change pushes the limits again.
 */
using MahApps.Metro.Controls;
using MILAVEX.CaseDesigner.Core.Units;
using System.ComponentModel;
using System.Windows;

namespace MILAVEX.CaseDesigner.Core.Controls;

public partial class HeaderedNumericUpDown
{
    private const string StrDefaultStringFormat = "0.0###";

    private NumericUpDown? _numericUpDownControl;

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        _numericUpDownControl = GetTemplateChild("PART_NumericUpDown") as NumericUpDown;

        if (_numericUpDownControl is null)
            throw new InvalidOperationException("PART_NumericUpDown template part is missing or not of type NumericUpDown.");

        // Both helpers do nothing until the part reports IsLoaded, so they first run from its
        // Loaded event.
        _numericUpDownControl.Loaded += (_, _) =>
        {
            UpdateButtonVisibilityState();
            SetMinMaxOnUpdownControl();
        };
    }

    public string Error { get; } = string.Empty;

    public string this[string columnName]
    {
        get
        {
            // columnName is ignored: the error comes from the source property behind
            // ValueProperty, taken first through IDataErrorInfo, then as the first
            // INotifyDataErrorInfo error, and otherwise empty.
            var bindingExpression = GetBindingExpression(ValueProperty);
            string? propertyPath = bindingExpression?.ResolvedSourcePropertyName ?? string.Empty;
            object? dataContextObject = bindingExpression?.ResolvedSource;

            return dataContextObject is not null && propertyPath is not null
                ? (dataContextObject as IDataErrorInfo)?[propertyPath]
                  ?? (dataContextObject as INotifyDataErrorInfo)?.GetErrors(propertyPath).Cast<string>()
                  .FirstOrDefault() ?? string.Empty
                : string.Empty;
        }
    }

    private void UpdateButtonVisibilityState()
    {
        if (_numericUpDownControl is null || !_numericUpDownControl.IsLoaded)
            return;

        _numericUpDownControl.HideUpDownButtons = HideButtons;
    }

    protected override void OnUnitsChanged()
    {
        SetMinMaxOnUpdownControl();
    }
}
