using System;
using System.Collections.Generic;
using Prism.Regions;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a service for navigating the application
/// </summary>
public interface INavigationService
{
    /// <summary>
    /// Gets the command to button name mappings
    /// </summary>
    Dictionary<string, string> ToolbarButtons { get; }

    /// <summary>
    /// Gets the current navigation item's ID
    /// </summary>
    StringId CurrentNavigationItemId { get; }

    /// <summary>
    /// This event its triggered when a new <see cref="NavigationItem"/> is added
    /// </summary>
    event EventHandler<NavigationItem> ButtonAdded;

    /// <summary>
    /// Adds a navigation item
    /// </summary>
    /// <param name="id">The Id</param>
    /// <param name="toolPaletteViewName">The tool palette view name</param>
    /// <param name="contentViewName">The content view name</param>
    /// <param name="createMainToolbarButton">Flag indicating if the button should trigger when user document changes</param>
    /// <param name="reactToDocumentAvailability">the contents of the button component depend on the availability of the active document</param>
    /// <param name="iconName">IconName from <see cref="Models.ColoredIconType"/> to use for this navigation item</param>
    /// <param name="parameters">Navigation parameters (optional)</param>
    NavigationItem AddNavigationItem(StringId id, string toolPaletteViewName, string contentViewName, bool createMainToolbarButton = true, bool reactToDocumentAvailability = false, string? iconName = null, params (string Key, string Value)[] parameters);

    /// <summary>
    /// Overload with an explicit button caption and no navigation parameters; the two optional
    /// string arguments come in a different order than in the other overload.
    /// </summary>
    NavigationItem AddNavigationItem(StringId id, string toolPaletteViewName, string contentViewName, bool createMainToolbarButton = true ,bool reactToDocumentAvailability = false, string? buttonCaption = null, string? iconName = null);

    /// <summary>
    /// Tries to navigate to an existing navigation item
    /// </summary>
    /// <param name="navigationItemId">The navigation item Id</param>
    bool NavigateTo(StringId navigationItemId);

    /// <summary>
    /// Tries to navigate to an existing navigation item
    /// </summary>
    /// <param name="id">The navigation item Id</param>
    /// <param name="navParameters">The parameters to be sent to the navigation</param>
    bool NavigateTo(StringId navigationItemId, NavigationParameters navParameters);

    /// <summary>
    /// Tries to navigate to an existing navigation item
    /// </summary>
    /// <param name="id">The navigation item Id</param>
    /// <param name="navParameters">The parameters to be sent to the navigation</param>
    /// <param name="force">Forces the navigate, it doesn't check if content is already visitble</param>
    bool NavigateTo(StringId navigationItemId, NavigationParameters navParameters, bool force);

    /// <summary>
    /// Blocks NavigateTo until EnableNavigation is called again.
    /// </summary>
    void DisableNavigation();
    /// <summary>
    /// Undoes DisableNavigation.
    /// </summary>
    void EnableNavigation();
}
