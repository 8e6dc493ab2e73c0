/*
 * Code-behind for the main grid view that lets the palette's add button start a new row. When the
 * view loads, it registers its own command on the shared BeginAddNewComponentCommand; running that
 * command queues focusing the grid and opening the editor on the new-item row.
 */
using System.Windows;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using Prism.Commands;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents.Core.Commands;

namespace MILAVEX.CaseDesigner.Modules.AdditionalComponents.Views;

/// <summary>
/// Interaction logic for AdditionalComponentsMainView.xaml
/// </summary>
public partial class AdditionalComponentsMainView
{
    private readonly IAdditionalComponentsCommands _commands;
    private readonly DelegateCommand _beginAddNewComponentCommand;

    public AdditionalComponentsMainView(IAdditionalComponentsCommands commands)
    {
        InitializeComponent();

        _commands = commands;
        _beginAddNewComponentCommand = new DelegateCommand(RequestBeginAddNewRow);

        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Unregistering first keeps a single registration when Loaded fires again, for example
        // after the view is shown anew.
        _commands.BeginAddNewComponentCommand.UnregisterCommand(_beginAddNewComponentCommand);
        _commands.BeginAddNewComponentCommand.RegisterCommand(_beginAddNewComponentCommand);
    }

    private void RequestBeginAddNewRow()
    {
        // Queued at Input priority so it runs after the current click handling ends and the grid
        // can take focus.
        Dispatcher.InvokeAsync(BeginAddNewRow, DispatcherPriority.Input);
    }

    private void BeginAddNewRow()
    {
        // Only a TableView has a new-item row to edit.
        if (ComponentsGrid.View is not TableView view)
        {
            return;
        }
        ComponentsGrid.Focus();
        // If focus is already on the new-item row, its editor is opened instead of adding another
        // row.
        if (view.FocusedRowHandle == DataControlBase.NewItemRowHandle)
        {
            view.ShowEditor();
        }
        else
        {
            view.AddNewRow();
            view.ShowEditor();
        }
    }
}
