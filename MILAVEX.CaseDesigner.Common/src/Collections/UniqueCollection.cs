/*
 * Keeps an observable list free of duplicates and lets the list veto property changes on its
 * members. Inserts and replacements pass the subclass duplicate check first; accepted items get
 * the list's validation handler attached, and removal, replacement or clearing detaches it.
 */
using System.Collections.ObjectModel;

namespace MILAVEX.CaseDesigner.Common.Collections;

public abstract class UniqueCollection<T> : ObservableCollection<T> where T : IUniqueCollectionItem<T>
{
    protected abstract bool AllowItemPropertyChange(T item, object newValue, string propertyName);
    /// <summary>
    /// Returning true makes InsertItem and SetItem drop the item silently, with no exception and no
    /// change notification.
    /// </summary>
    protected abstract bool IsDuplicationCheck(T newValue);
    
    protected override void InsertItem(int index, T item)
    {
        if (IsDuplicationCheck(item)) return;

        SubscribeValidateChangesEvent(item);

        base.InsertItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
        UnsubscribeValidateChangesEvent(Items[index]);

        base.RemoveItem(index);
    }

    protected override void SetItem(int index, T item)
    {
        if (IsDuplicationCheck(item)) return;

        // The outgoing item is detached only after the check passes, so a rejected replacement
        // leaves the old item in place and still subscribed.
        UnsubscribeValidateChangesEvent(Items[index]);

        SubscribeValidateChangesEvent(item);

        base.SetItem(index, item);
    }

    protected override void ClearItems()
    {
        foreach (var item in Items)
            UnsubscribeValidateChangesEvent(item);

        base.ClearItems();
    }

    private void SubscribeValidateChangesEvent(T item)
    {
        item.OnValidateChanges += ValidateItemChanges;
    }

    private void UnsubscribeValidateChangesEvent(T item)
    {
        item.OnValidateChanges -= ValidateItemChanges;
    }

    private void ValidateItemChanges(T sender, ValidateChangeEventArgs e)
    {
        // A false answer sets Cancel on the shared args, which the item that raised the event can
        // read as a veto.
        if (!AllowItemPropertyChange(sender, e.NewValue, e.PropertyName))
            e.Cancel = true;
    }


}
