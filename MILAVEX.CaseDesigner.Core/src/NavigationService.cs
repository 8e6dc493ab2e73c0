/*
 * Registers navigation items and performs navigation through Prism regions. The item's content
 * path is requested in "ContentRegion" first; only when that succeeds is the tool path requested
 * in "ContextPanelRegion", using the same parameters. The current item id and the parameter text
 * are remembered so that a repeated request is skipped unless it is forced. After each navigation
 * that is not rejected, every item's state callback is rerun and IsActive marks the current item.
 * An item can be tied to document availability, in which case it is visible and enabled only while
 * the document manager has an active document.
 */
using Prism.Regions;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MILAVEX.CaseDesigner.Core
{
    internal class NavigationService : INavigationService
    {
        private readonly IRegionManager _regionManager;
        private readonly IDocumentManagerService _documentManager;
        /// <summary>
        /// Stored as text and cast back to StringId for comparisons.
        /// </summary>
        private string? _currentNavigationItem;
        private string? _currentNavigationParameters;
        private readonly ObservableCollection<(StringId id, NavigationItem navItem)> _navigationItems = new();

        public NavigationService(IRegionManager regionManager, IDocumentManagerService documentManager)
        {
            ToolbarButtons = new Dictionary<string, string>();
            _regionManager = regionManager;
            _documentManager = documentManager;
        }
        public StringId CurrentNavigationItemId => StringId.CreateForDisplay(_currentNavigationItem);

        /// <summary>
        /// Lasts only until the next navigation, when UpdateNavigationStates resets Enabled from
        /// each item's callback, or to true when an item has none.
        /// </summary>
        public void DisableNavigation()
        {
            foreach (var nav in _navigationItems)
                nav.navItem.Enabled = false;
        }

        public void EnableNavigation()
        {
            foreach (var nav in _navigationItems)
                nav.navItem.Enabled = true;
        }

        public Dictionary<string, string> ToolbarButtons { get; }

        public event EventHandler<NavigationItem>? ButtonAdded;

        public NavigationItem AddNavigationItem(StringId id, string toolPaletteViewName, string contentViewName, bool createMainToolbarButton = true, bool reactToDocumentAvailability = false, string? iconName = null, params (string Key, string Value)[] parameters)
        {
            NavigationItem item = new(id, toolPaletteViewName, contentViewName, iconName, parameters);
            return AddNavigationItemInternal(item, createMainToolbarButton, reactToDocumentAvailability);
        }
        public NavigationItem AddNavigationItem(StringId id, string toolPaletteViewName, string contentViewName, bool createMainToolbarButton = true, bool reactToDocumentAvailability = false, string? buttonCaption = null, string? iconName = null)
        {
            NavigationItem item = new(id, toolPaletteViewName, contentViewName, iconName, buttonCaption);
            return AddNavigationItemInternal(item, createMainToolbarButton, reactToDocumentAvailability);
        }


        public bool NavigateTo(StringId navigationItemId) => NavigateToInternal(navigationItemId, null, force: false);

        public bool NavigateTo(StringId navigationItemId, NavigationParameters? navParameters) => NavigateToInternal(navigationItemId, navParameters, force: false);

        public bool NavigateTo(StringId navigationItemId, NavigationParameters? navParameters, bool force) => NavigateToInternal(navigationItemId, navParameters, force);

        private bool NavigateToInternal(StringId navigationItemId, NavigationParameters? navParameters, bool force)
        {
            // Parameters are compared by their ToString text. The same id with different parameter
            // text still navigates.
            if (!force && navigationItemId == (StringId)_currentNavigationItem)
            {
                if (navParameters?.ToString() == _currentNavigationParameters)
                    return false;
            }
            // The id must be registered. Otherwise the default tuple supplies a null item and
            // reading ContentPath throws.
            var navigationItem = _navigationItems.FirstOrDefault((n) => n.id.Equals(navigationItemId)).navItem;
            // Both flags start true and are read right after RequestNavigate returns. If the
            // callbacks have not run by then, the navigation counts as successful.
            bool mainNavigationSucceeded = true;
            bool subNavigationSucceeded = true;
            _ = _regionManager.RequestNavigate("ContentRegion", navigationItem.ContentPath,
                (x) =>
                {
                    // Only an explicit false counts as failure here, so a null result continues.
                    // In the tool callback below, null counts as failure.
                    if (x.Result.Equals(false))
                    {
                        mainNavigationSucceeded = false;
                        return;
                    }
                    _ = _regionManager.RequestNavigate("ContextPanelRegion", navigationItem.ToolPath,
                    (p) => subNavigationSucceeded = p.Result ?? false, navParameters);
                }, navParameters);

            // On failure, the current item, its parameters and all item states stay unchanged.
            if (!mainNavigationSucceeded)
                return false;
            // Recorded even if the tool-palette navigation failed; that failure shows only in the
            // return value.
            _currentNavigationItem = (string)navigationItemId;
            _currentNavigationParameters = navParameters?.ToString();
            UpdateNavigationStates();
            return subNavigationSucceeded;
        }
        
        private NavigationItem AddNavigationItemInternal(NavigationItem item, bool includeToolbarButton, bool reactToDocumentAvailability)
        {
            // Duplicate ids are allowed, but navigation always finds the first one.
            _navigationItems.Add((item.Id, item));
            if (includeToolbarButton)
                ButtonAdded?.Invoke(this, item);
            if (reactToDocumentAvailability)
                item.SetStateCallBack(() => (isVisible: _documentManager.ActiveDocument != null, isenabled: _documentManager.ActiveDocument != null));
            return item;
        }

        private void UpdateNavigationStates()
        {
            // Copies the items to a list so that List.ForEach can be used.
            _navigationItems.ToList().ForEach((n) =>
            {
                n.navItem.InvokeStateCallbackAction();
                n.navItem.IsActive = n.id == (StringId)_currentNavigationItem;
            });
        }
    }
}
