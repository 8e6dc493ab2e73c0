/*
 * Picks one data template for content hosted directly in a ComboBox's own template, such as the
 * selection box, and another for the drop-down entries.
 */
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Controls
{
    public class ComboBoxItemTemplateSelector : DataTemplateSelector
    {
        public ComboBoxItemTemplateSelector(DataTemplate selectedItemTemplate, DataTemplate itemTemplate)
        {
            // Each template falls back to the other, so passing one null template uses the same
            // template everywhere.
            SelectedItemTemplate = selectedItemTemplate ?? itemTemplate;
            ItemTemplate = itemTemplate ?? selectedItemTemplate;
        }

        private DataTemplate SelectedItemTemplate { get; }

        private DataTemplate ItemTemplate { get; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (container is not FrameworkElement) return null;

            var element = container as FrameworkElement;
            return element?.TemplatedParent is ComboBox ? SelectedItemTemplate : ItemTemplate;
        }
    }
}
