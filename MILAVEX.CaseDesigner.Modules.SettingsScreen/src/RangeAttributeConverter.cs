/*
 * Binding converter that returns the Minimum or Maximum of the UnitRangeAttribute on a property
 * grid row's property. It finds the property by reflection on the edited object's runtime type,
 * using the row's FullPath as the property name.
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

public class RangeAttributeConverter : MarkupExtension, IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not RowData rowData) return DependencyProperty.UnsetValue;
        var obj = ((EditableDataObject)rowData.Parent).Value;
        var attribute = obj?.GetType().GetProperty(rowData.FullPath)?.GetCustomAttribute<UnitRangeAttribute>();
        // The parameter must be exactly "Min" to get the minimum; "Max", "min" or no parameter all
        // yield the maximum. A property without the attribute yields UnsetValue.
        return attribute != null ? parameter?.ToString() == "Min" ? attribute.Minimum : attribute.Maximum : DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return this;
    }
}
