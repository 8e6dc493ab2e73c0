/*
 * When a path-browsing dialog opens in the shared editor resources, starts it at the editor's
 * current path, or at the user documents folder when the edit value is null or not a string.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using MILAVEX.CaseDesigner.Core;

namespace MILAVEX.CaseDesigner.Modules.SettingsScreen.Views;

/// <summary>
/// Interaction logic for SharedResources.xaml
/// </summary>
public partial class SharedResources
{
    private void BrowsePathEdit_DialogOpening(object sender, DialogOpeningEventArgs e)
    {
        var editor = (BaseEdit)e.Source;
        var currentPath = editor.EditValue as string;

        e.DialogParameters.InitialDirectory = currentPath ?? PathConstants.UserDocumentPath;
        e.Handled = true;
    }
}
