/*
 * Code-behind for a dialog whose button closes it by setting DialogResult to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Core.Controls;

public partial class ReportStorageControl
{
    public ReportStorageControl() => InitializeComponent();

    private void Button_Click(object sender, RoutedEventArgs e) => DialogResult = true;
}
