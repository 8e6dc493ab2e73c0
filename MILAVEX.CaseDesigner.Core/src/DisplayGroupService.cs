/*
 * Keeps the named display groups and the toolbar view models subscribed to them. SetGroups
 * rebuilds the items and gives each subscriber a read-only view of them. Every IsHidden change on
 * an item is mirrored to subscribers and published as a DisplayGroupsChangedEvent, which the
 * handler passed to AttachVM receives. Hiding the toolbar records the hidden groups and makes all
 * of them visible.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using Prism.Events;

namespace MILAVEX.CaseDesigner.Core;

/// <inheritdoc/>
internal class DisplayGroupService : IDisplayGroupService
{
    private readonly IEventAggregator _eventAggregator;
    /// <summary>
    /// Toolbar view models that receive toolbar visibility and the groups collection; SetGroups
    /// only reaches those added before it runs.
    /// </summary>
    private readonly List<IDisplayToolBarAware> _subscribers = [];
    private Action<DisplayGroupEventArgs>? _displayGroupChangedCallback;
    private ObservableCollection<DisplayGroupItem> _displayGroups = new();
    /// <summary>
    /// Names that were hidden when the toolbar was last hidden, kept so they can be hidden
    /// again later.
    /// </summary>
    private List<string> _storedHiddenDisplayItemGroups = new();

    public DisplayGroupService(IEventAggregator eventAggregator) => _eventAggregator = eventAggregator;

    /// <inheritdoc/>
    public string[] VisibleGroups
    {
        get
        {
            return _displayGroups is not null
                ? _displayGroups.Where(group => group is not null && !group.IsHidden).Select(group => group.Name).ToArray()
                : Array.Empty<string>();
        }
    }

    /// <inheritdoc/>
    public string[] HiddenGroups
    {
        get
        {
            return _displayGroups is not null
                ? _displayGroups.Where(group => group is not null && group.IsHidden).Select(group => group.Name).ToArray()
                : Array.Empty<string>();
        }
    }

    /// <inheritdoc/>
    public bool DisplayGroupItemsSet => _displayGroups.Count != 0;

    /// <inheritdoc/>
    public void ShowToolbar()
    {
        // Showing the toolbar hides again the groups that were hidden when it was last hidden.
        _subscribers.ForEach(subscriber => subscriber.IsToolbarVisible = true);
        RestoreHiddenDisplayGroupItems();
    }

    /// <inheritdoc/>
    public void HideToolbar()
    {
        _subscribers.ForEach(subscriber => subscriber.IsToolbarVisible = false);
        // Records hidden names before unhiding. With A hidden and B visible, it stores [A] and
        // unhides A, publishing one change event for A, since B already holds the value.
        SetAllDisplayGroupItemsVisible();
    }

    private DisplayGroupItem CreateAndObserveDisplayGroupItem(string name)
    {
        var item = new DisplayGroupItem { Name = name };
        // The service listens to each item, so toggling IsHidden from the UI or from the Show/Hide
        // methods reaches subscribers and the event.
        item.PropertyChanged += OnDisplayGroupItemPropertyChanged;

        return item;
    }

    private void DisposeAndClearItems(ObservableCollection<DisplayGroupItem> items)
    {
        foreach (var item in items)
        {
            // Detaching handlers keeps items of a replaced collection from publishing changes.
            item.PropertyChanged -= OnDisplayGroupItemPropertyChanged;
        }

        items.Clear();
    }

    private void OnDisplayGroupItemPropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        // IsHidden's setter also raises a Title change; filtering on IsHidden publishes once per
        // toggle.
        if (args.PropertyName != nameof(DisplayGroupItem.IsHidden))
        {
            return;
        }

        DisplayGroupsItemChanged(sender as DisplayGroupItem);

        _eventAggregator.GetEvent<DisplayGroupsChangedEvent>()
            .Publish(DisplayGroupEventArgs.Create(_displayGroups.ToArray()));
    }

    /// <inheritdoc/>
    public void SetGroups(IEnumerable<string> displayGroupNames)
    {
        DisposeAndClearItems(_displayGroups);

        // The names are reversed, so names A, B, C produce items C, B, A.
        _displayGroups = new ObservableCollection<DisplayGroupItem>(
            displayGroupNames.Select(CreateAndObserveDisplayGroupItem).Reverse());

        _subscribers.ForEach(subscriber =>
        {
            // Earlier wrappers still point at the previous, now cleared collection, so each
            // subscriber is reassigned.
            subscriber.DisplayGroups = new ReadOnlyObservableCollection<DisplayGroupItem>(_displayGroups);
        });
    }

    /// <inheritdoc/>
    public void AttachVM(Action<DisplayGroupEventArgs> handler)
    {
        // Keeping the handler in a field holds a reference to it for the service's lifetime.
        _displayGroupChangedCallback = handler;
        _eventAggregator.GetEvent<DisplayGroupsChangedEvent>().Subscribe(_displayGroupChangedCallback);
    }

    /// <inheritdoc/>
    public void UnsubScribeVm(IDisplayToolBarAware subscriber)
    {
        subscriber.DisplayGroups = null;
        _subscribers.Remove(subscriber);
    }

    /// <inheritdoc/>
    public void SubScribeVm(IDisplayToolBarAware subscriber) => _subscribers.Add(subscriber);

    private void DisplayGroupsItemChanged(DisplayGroupItem? groupItem)
    {
        if (groupItem is null)
        {
            return;
        }

        _subscribers.ForEach(subscriber =>
        {
            // Subscribers added after the last SetGroups have no groups yet and are skipped.
            if (subscriber.DisplayGroups is null)
            {
                return;
            }

            // When the view wraps _displayGroups this is the same item, and assigning its current
            // value raises no further change.
            subscriber.DisplayGroups.First(item => item.Name == groupItem.Name).IsHidden = groupItem.IsHidden;
        });
    }

    private void SetAllDisplayGroupItemsVisible()
    {
        _storedHiddenDisplayItemGroups = _displayGroups
            .Where(x => x.IsHidden).Select(x => x.Name).ToList();

        foreach (var displayGroupItem in _displayGroups)
        {
            displayGroupItem.IsHidden = false;
        }
    }

    private void RestoreHiddenDisplayGroupItems()
    {
        // Names missing from the current groups, for example after SetGroups changed the list, are
        // skipped.
        foreach (var name in _storedHiddenDisplayItemGroups)
        {
            var groupItem = _displayGroups.FirstOrDefault(x => x.Name == name);
            if (groupItem is not null)
            {
                groupItem.IsHidden = true;
            }
        }
    }

    /// <inheritdoc/>
    public void ShowDisplayGroup(string name)
    {
        // Unknown names are ignored; if several items share a name, only the first is changed.
        var groupItem = _displayGroups.FirstOrDefault(x => x.Name == name);
        if (groupItem is not null)
        {
            groupItem.IsHidden = false;
        }
    }

    /// <inheritdoc/>
    public void HideDisplayGroup(string name)
    {
        var groupItem = _displayGroups.FirstOrDefault(x => x.Name == name);
        if (groupItem is not null)
        {
            groupItem.IsHidden = true;
        }
    }
}
