using System;
using MILAVEX.CaseDesigner.Core.Menu.Controls;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// This provides implementation-agnostic access to common tool palette view model base properties
/// This is used primarily by the template superclass non-generic version to avoid a circular dependency on
/// ToolPaletteViewBase
/// </summary>
public interface IToolPaletteViewModelBase
{
    /// <summary>
    /// Menu sections shown in the palette.
    /// </summary>
    ObservableCollectionEx<MenuSectionViewModel> MenuSections { get; }
        
    /// <summary>
    /// Fires when the view model has finished loading custom data.
    /// </summary>
    event EventHandler? OnLoadCustomDataFinished;
        
    /// <summary>
    /// An abstraction of IDocumentManagerService to avoid exposing the class type to the Core assembly
    /// </summary>
    IDocumentManagerService DocumentManagerService { get; }
        
    /// <summary>
    /// Gets the display context associated with the current view model
    /// </summary>
    string DisplayContext { get; }
}
