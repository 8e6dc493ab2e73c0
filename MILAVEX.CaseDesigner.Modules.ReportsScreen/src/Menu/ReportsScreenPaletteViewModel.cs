/*
 * Backs the report palette with one navigation button per listed report type, each bound to the
 * shared PreviewReport command with its own type as the argument. When the view is navigated to,
 * the ReportType navigation parameter decides which button is active, and every button recomputes
 * its IsActive flag from that type. It also keeps a palette width that callers can set and read
 * back.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Menu;

public class ReportsScreenPaletteViewModel : ViewModelBase, IToolPaletteWidthAware
{
    private double _desiredToolPaletteWidth = 100;
    /// <summary>
    /// Defaults to Calculation so there is always a valid active type before the first
    /// navigation.
    /// </summary>
    private ReportType _lastActiveReportType = ReportType.Calculation;

    public ObservableCollection<ReportNavigationButton> ReportButtons { get; } =
        new ObservableCollection<ReportNavigationButton>
        {
            new(ReportType.Calculation, "CalculationDrawingImage"),
            new(ReportType.BillOfMaterials, "BomDrawingImage"),
            new(ReportType.Snapshots, "SnapshotsDrawingImage"),
            new(ReportType.DxfSnapshots, "DxfDrawingImage"),
            new(ReportType.Extrusions, "ReportExtrusionsCuttingListDrawingImage"),
        };

    #region IToolPaletteWidthAware
    
    /// <summary>
    /// The width is stored as given, with no range check, and GetDesiredToolPaletteWidth returns it
    /// until the next update; it starts at 100.
    /// </summary>
    public void UpdateDefaultToolPaletteWidth(double newWidth) => _desiredToolPaletteWidth = newWidth;
    public double GetDesiredToolPaletteWidth() => _desiredToolPaletteWidth;
    
    #endregion

    protected override void OnNavigatedTo(NavigationContext navigationContext)
    {
        //this will ensure we always open the latest report type
        var type = navigationContext.Parameters.GetValue<ReportType>("ReportType");
        // A missing or None parameter falls back to Calculation, so exactly one button
        // stays highlighted.
        if (type == ReportType.Undefined)
        {
            type = ReportType.Calculation;
        }

        // Buttons are matched by equality, so a type that matches none of the five listed buttons
        // would leave all of them inactive.
        UpdateButtonStates(type);
        _lastActiveReportType = type;
    }

    private void UpdateButtonStates(ReportType reportType)
    {
        foreach (var button in ReportButtons)
        {
            button.SetActiveForReportType(reportType);
        }
    }
}

/// <summary>
/// One palette entry whose report type is fixed at construction and drives its title, its command
/// argument and its active check.
/// </summary>
public class ReportNavigationButton : BindableBase
{
    private readonly ReportType _reportType;
    private readonly string _drawingImageResourceName;
    private bool _isActive;

    public ReportNavigationButton(ReportType costprice, string drawingImageResourceName)
    {
        ReportType = costprice;
        DrawingImageResourceName = drawingImageResourceName;
    }

    public string DrawingImageResourceName
    {
        get => _drawingImageResourceName;
        private init => SetProperty(ref _drawingImageResourceName, value);
    }

    private ReportType ReportType
    {
        get => _reportType;
        init => SetProperty(ref _reportType, value);
    }

    public string Title => ReportType.GetEnumDescription();

    /// <summary>
    /// Every button returns the same command, so only CommandArgs tells them apart.
    /// </summary>
    public ICommand ReportButtonCommand => ReportCommands.PreviewReport;
    /// <summary>
    /// A new args object is built on every read, carrying this button's report type.
    /// </summary>
    public PreviewReportCommandArgs CommandArgs => new(ReportType);

    public void SetActiveForReportType(ReportType reportType)
    {
        // The matching button turns active and every other one is reset to false, so calling this
        // with a new type moves the highlight.
        IsActive = ReportType == reportType;
    }

    public bool IsActive
    {
        get => _isActive;
        // PropertyChanged is raised on every set, even when the value is unchanged, so each
        // SetActiveForReportType call notifies bindings.
        private set
        {
            _isActive = value;
            RaisePropertyChanged();
        }
    }
}
