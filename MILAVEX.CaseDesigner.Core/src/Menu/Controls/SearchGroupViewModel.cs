using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using MILAVEX.CaseDesigner.Models;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
/// View model for search results inside a collapsible card in the menu.
/// </summary>
public class SearchGroupViewModel : ViewModelBase, IPickStateAware
{
    /// <summary>
    /// Private instance of a debounce timer for handling enumeration changes.
    /// </summary>
    private System.Timers.Timer? _debounceTimer;
    
    /// <summary>
    /// Sync root for cross-thread updates.
    /// </summary>
    private readonly SynchronizationContext _syncRoot = SynchronizationContext.Current ?? new SynchronizationContext();

    /// <summary>
    /// Collection of searchable items to filter by.
    /// </summary>
    public ObservableCollectionEx<ExtendedLookupOption> SearchableItems { get; } = new ();
    
    
    /// <summary>
    /// Object for sync lock.
    /// </summary>
    private readonly object _lock = new();

    #region Pick State Implementation
    
    /// <summary>
    /// Private instance of pick state active boolean value.
    /// </summary>
    private bool _isPickStateActive;
    
    /// <summary>
    /// Private instance of the current pick state context.
    /// </summary>
    private string _currentPickStateContext = string.Empty;
    
    /// <summary>
    /// Private instance of the IPickStateService.
    /// </summary>
    private IPickStateService? _pickStateService;
    #endregion

    /// <summary>
    /// Default constructor, building enumerable collection of search items.
    /// </summary>
    /// <param name="menuSectionViewModels">Observable menu with default configured search sections.</param>
    public SearchGroupViewModel(ObservableCollection<MenuSectionViewModel> menuSectionViewModels)
    {
        //needed to respond to collection changes
        menuSectionViewModels.CollectionChanged += InternalReset;
        //setup debounce timer
        SetupDebouncedFill(menuSectionViewModels, 300);
        //fill once for sections already present
        _debounceTimer.Start();
        //setup the pick state service
        ConfigurePickState();
    }

    /// <summary>
    /// Event handler for notifying collection modification.
    /// </summary>
    /// <param name="sender">Notifying sender.</param>
    /// <param name="args">Collection change args.</param>
    private void InternalReset(object? sender, EventArgs args)
    {
        // Restarting the timer makes a burst of collection changes trigger one refill 300 ms after
        // the last change.
        _debounceTimer!.Stop();
        _debounceTimer.Start();
    }

    /// <summary>
    /// Fill method to be called by debounced timer to modify the collection.
    /// </summary>
    /// <param name="state">Enumerable readonly menu item viewmodels.</param>
    private void Fill(object? state)
    {
        // An empty section collection leaves the search list empty.
        var options = state is ObservableCollection<MenuSectionViewModel> { Count: > 0 } menuSections
            ? GetAllExtendedOptions(menuSections).ToList()
            : new List<ExtendedLookupOption>();

        // Old options are disposed before the list is rebuilt, but those still owned by a menu
        // item are only cleared and added again.
        DisposeAndClearCollections(options);

        if (options.Count > 0)
        {
            //get all of the searchable objects
            SearchableItems.AddRange(options);
        }
    }
    
    /// <summary>
    /// Disposes the menu items that are not kept, and clears all of them.
    /// </summary>
    private void DisposeAndClearCollections(IEnumerable<ExtendedLookupOption> kept)
    {
        var keptOptions = new HashSet<ExtendedLookupOption>(kept, ReferenceEqualityComparer.Instance);
        lock (_lock)
        {
            foreach (var option in SearchableItems.Where(x => !keptOptions.Contains(x)))
            {
                option.Dispose();
            }

            SearchableItems.Clear();
        }
    }
    
    /// <summary>
    /// Gets all the extended options of all menu sections.
    /// </summary>
    /// <param name="menuSectionViewModels">Observable collection of menu section view models.</param>
    /// <returns>All extended options for searching.</returns>
    private static IEnumerable<ExtendedLookupOption> GetAllExtendedOptions(IEnumerable<MenuSectionViewModel> menuSectionViewModels)
    {
        // Only select and item grids are searchable; dropdowns are left out even though they are
        // grid items too.
        return menuSectionViewModels
            .SelectMany(m => m.MenuSectionModel.MenuItems.Where(x => new[] { MenuItemType.SelectGridInput, MenuItemType.ItemGridInput }.Contains(x.MenuItemType)).Cast<GridMenuItem>())
            .SelectMany(x => x.Options);
    }

#pragma warning disable CS8774
    [MemberNotNull(nameof(_debounceTimer))]
#pragma warning restore CS8774
/// <summary>
/// Sets up a debounced fill operation that executes with a specified delay after menu sections are updated.
/// </summary>
/// <remarks>This method configures a timer that delays execution of the fill operation by the specified
/// milliseconds, helping to reduce excessive updates during rapid changes to the menu sections. The timer is set
/// to auto-reset and will not repeat unless explicitly restarted.</remarks>
/// <param name="menuSectionViewModels">The collection of menu section view models to be processed by the debounced fill operation.</param>
/// <param name="milliSeconds">The delay, in milliseconds, before the fill operation is executed after menu sections are updated.</param>
    private void SetupDebouncedFill(ObservableCollection<MenuSectionViewModel> menuSectionViewModels, int milliSeconds)
    {
        _debounceTimer = new System.Timers.Timer(milliSeconds) { AutoReset = false };
        // The timer fires on a pool thread, so the refill is posted through the stored context
        // rather than run inline.
        _debounceTimer.Elapsed += (sender, e) => _syncRoot.Post(Fill!, menuSectionViewModels);
    }


    #region Pick State Implementation
    
    /// <summary>
    /// Boolean value denoting if the menu item should be disable for any other context component pick state interactions.
    /// </summary>
    public bool IsPickStateActive
    {
        get => _isPickStateActive;
        set => SetProperty(ref _isPickStateActive, value);
    }

    /// <summary>
    /// Gets the ID of the Component that is enabling the Pick State mode.
    /// </summary>
    public string CurrentPickStateContext
    {
        get => _currentPickStateContext;
        private set => SetProperty(ref _currentPickStateContext, value);
    }
    
#pragma warning disable CS8774
    /// <summary>
    /// The service is resolved in the constructor, so the subscription lasts for the life of this
    /// view model.
    /// </summary>
    [MemberNotNull(nameof(_pickStateService))]
#pragma warning restore CS8774
    private void ConfigurePickState()
    {
        //grab the pickstate service
        _pickStateService = ContainerLocator.Container.Resolve<IPickStateService>();
        _pickStateService!.SubscribeEnterPickState(OnEnterPickState);
        _pickStateService.SubscribeExitPickState(OnExitPickState);
    }
    
    /// <summary>
    /// Performs handling for the event that the Pick State mode is entered.
    /// </summary>
    /// <param name="context">The context object representing the current pick state.</param>
    /// <remarks>Implements interface needed for pick state service.</remarks>
    public void OnEnterPickState(PickStateContext context)
    {
        //set our state to True
        IsPickStateActive = true; 
        //set our ID that is enabling pick state mode
        CurrentPickStateContext = context.ComponentId;
    }

    /// <summary>
    /// Performs handling for the event that the Pick State mode is exited.
    /// </summary>
    /// <remarks>Implements interface needed for pick state service.</remarks>
    public void OnExitPickState()
    {
        IsPickStateActive = false;
        CurrentPickStateContext = string.Empty;
    }
    
    /// <summary>
    /// Convenience method to wrap behavior to enter search state for given search item.
    /// </summary>
    /// <param name="componentId">ID denoting the search item.</param>
    public void EnterPickState(string componentId)
    {
        // Pick state is always entered for placing items in the rear view.
        _pickStateService!.EnterPickState(componentId, PickStateAction.PickAndPlace, CaseView.Rear);
    }
    #endregion
}
