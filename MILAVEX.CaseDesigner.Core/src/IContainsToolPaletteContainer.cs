using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// A view model that holds the tool palette and its width.
/// </summary>
public interface IContainsToolPaletteContainer : INotifyPropertyChanged
{
    double ToolPaletteWidth { get; set; }
}
