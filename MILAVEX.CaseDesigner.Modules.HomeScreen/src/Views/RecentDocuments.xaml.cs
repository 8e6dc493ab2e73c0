/*
 * Code-behind for the recent documents list. Releasing the left mouse button over an item whose
 * data context is an MRU entry runs the home screen view model's open command with that entry's
 * file path.
 */
using System.Windows;
using System.Windows.Input;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.HomeScreen.ViewModels;
using Prism.Commands;

namespace MILAVEX.CaseDesigner.Modules.HomeScreen.Views;

/// <summary>
/// Interaction logic for RecentDocuments.xaml
/// </summary>
public partial class RecentDocuments
{
    public RecentDocuments()
    {
        InitializeComponent();
    }

    #region Commands
    private void RecentItemMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (sender is not FrameworkElement { DataContext: MruPathItem mru })
            return;

        // Releases of any other mouse button open nothing.
        if (e.ChangedButton != MouseButton.Left)
             return;

        (DataContext as HomeScreenMainViewModel)?.OpenFileCommand.Execute(mru.FilePath);
    }

    #endregion //Commands
}
