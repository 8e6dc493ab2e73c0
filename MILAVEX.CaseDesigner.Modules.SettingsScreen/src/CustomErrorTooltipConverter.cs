/*
 * Supplies the tooltip text for a SpinEdit in a DevExpress property grid row. It finds the edited
 * object's property by the row's path, reads its UnitRangeAttribute and formats that attribute's
 * error message with the row header.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Modules.SettingsScreen;

[ValueConversion(typeof(SpinEdit), typeof(string))]
public class CustomErrorTooltipConverter : MarkupExtension, IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a SpinEdit whose DataContext is a RowData qualifies; any other value yields
        // UnsetValue, so the binding falls back to its fallback or default value.
        if (value is not SpinEdit { DataContext: RowData rowData }) return DependencyProperty.UnsetValue;

        var obj = ((EditableDataObject)rowData.Parent).Value;
        var attribute = obj?.GetType().GetProperty(rowData.FullPath)?.GetCustomAttribute<UnitRangeAttribute>();
        var uValidationAttribute = attribute;
        return uValidationAttribute == null ? DependencyProperty.UnsetValue : uValidationAttribute.FormatErrorMessage(rowData.Header);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }

    /// <summary>
    /// Returning this lets XAML use the converter inline as a markup extension.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
