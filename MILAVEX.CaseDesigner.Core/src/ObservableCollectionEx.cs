/*
 * Extends ObservableCollection with bulk operations that raise a single Reset notification, and
 * with an ItemPropertyChanged event that passes on property changes of the items it holds. Item
 * PropertyChanged subscriptions exist only while the event has handlers. The custom add and remove
 * accessors attach or detach them for every current item, and the insert, remove, set and clear
 * overrides keep new and departing items in step. Every change runs under one lock that is also
 * registered with WPF collection synchronization, so bindings read the collection under the same
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace MILAVEX.CaseDesigner.Core;

/// <typeparam name="T">Must implement <see cref="INotifyPropertyChanged"/> interface</typeparam>
public class ObservableCollectionEx<T> : ObservableCollection<T> where T : INotifyPropertyChanged
{
    /// <summary>
    /// Shared with BindingOperations, so WPF's view of the collection takes the same lock as the
    /// methods that change it.
    /// </summary>
    private readonly object _lockObj = new object();
    /// <summary>
    /// True while AddRange or ReplaceAll is running, which silences per-item CollectionChanged
    /// events.
    /// </summary>
    private volatile bool _suppressed;
    /// <summary>
    /// True exactly when item subscriptions are in place; it decides whether the overrides attach
    /// or detach ItemPropertyChangedInternal.
    /// </summary>
    private volatile bool _isTrackingActive;

    private event EventHandler<ItemPropertyChangedEventArgs<T>>? _itemPropertyChanged;

    public event EventHandler<ItemPropertyChangedEventArgs<T>>? ItemPropertyChanged
    {
        add
        {
            lock (_lockObj)
            {
                bool wasActive = _isTrackingActive;
                _itemPropertyChanged += value;

                // Items are subscribed only when the first handler arrives; later handlers reuse
                // the existing subscriptions.
                if (!wasActive && _itemPropertyChanged != null)
                {
                    _isTrackingActive = true; // Mark tracking as active

                    foreach (var item in this)
                    {
                        item.PropertyChanged += ItemPropertyChangedInternal;
                    }
                }
            }
        }
        remove
        {
            lock (_lockObj)
            {
                _itemPropertyChanged -= value;

                // Subscriptions are dropped only after the last handler leaves.
                if (_itemPropertyChanged == null && _isTrackingActive)
                {
                    _isTrackingActive = false; // Mark tracking as inactive

                    foreach (var item in this)
                    {
                        item.PropertyChanged -= ItemPropertyChangedInternal;
                    }
                }
            }
        }
    }

    public ObservableCollectionEx()
    {
        BindingOperations.EnableCollectionSynchronization(this, _lockObj);
    }

    public ObservableCollectionEx(IEnumerable<T> collection) : base(collection)
    {
        BindingOperations.EnableCollectionSynchronization(this, _lockObj);
    }

    protected override void InsertItem(int index, T item)
    {
        lock (_lockObj)
        {
            base.InsertItem(index, item);

            if (_isTrackingActive)
            {
                // An item added twice is subscribed twice and raises ItemPropertyChanged twice for
                // each change.
                item.PropertyChanged += ItemPropertyChangedInternal;
            }
        }
    }

    protected override void RemoveItem(int index)
    {
        lock (_lockObj)
        {
            // The item must be read before the base removal, after which the index refers to a
            // different item or to none.
            T item = this[index];
            if (_isTrackingActive)
            {
                item.PropertyChanged -= ItemPropertyChangedInternal;
            }

            base.RemoveItem(index);
        }
    }

    protected override void ClearItems()
    {
        lock (_lockObj)
        {
            if (_isTrackingActive)
            {
                foreach (T item in this)
                {
                    item.PropertyChanged -= ItemPropertyChangedInternal;
                }
            }

            base.ClearItems();
        }
    }

    protected override void SetItem(int index, T item)
    {
        lock (_lockObj)
        {
            T previousItem = this[index];

            if (_isTrackingActive)
            {
                previousItem.PropertyChanged -= ItemPropertyChangedInternal;
            }

            base.SetItem(index, item);

            if (_isTrackingActive)
            {
                item.PropertyChanged += ItemPropertyChangedInternal;
            }
        }
    }

    protected override void MoveItem(int oldIndex, int newIndex)
    {
        lock (_lockObj)
        {
            base.MoveItem(oldIndex, newIndex);
        }
    }


    public void AddRange(IEnumerable<T> items)
    {
        lock (_lockObj)
        {
            _suppressed = true;
            foreach (var item in items)
            {
                // Add re-enters InsertItem, which takes the already held lock again (Monitor is
                // reentrant) and subscribes the item when tracking is active.
                Add(item);
            }

            _suppressed = false;
            // One Reset replaces the per-item Add notifications; the Count and indexer
            // PropertyChanged events are not suppressed.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public void ReplaceAll(IEnumerable<T> items)
    {
        lock (_lockObj)
        {
            _suppressed = true;

            if (_isTrackingActive)
            {
                foreach (T item in this)
                {
                    item.PropertyChanged -= ItemPropertyChangedInternal;
                }
            }

            // Calling the base methods bypasses the overrides, so subscriptions are handled here
            // directly; an empty input leaves the collection cleared and still raises Reset.
            base.ClearItems();

            foreach (T item in items)
            {
                base.InsertItem(Count, item);

                if (_isTrackingActive)
                {
                    item.PropertyChanged += ItemPropertyChangedInternal;
                }
            }

            _suppressed = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (_suppressed)
        {
            return;
        }

        base.OnCollectionChanged(e);
    }

    private void ItemPropertyChangedInternal(object? sender, PropertyChangedEventArgs e)
    {
        if (sender is not T typedItem)
        {
            return;
        }

        // When an Application exists, handlers always run on the UI thread: a call from another
        // thread blocks until the dispatcher has invoked them.
        if (Application.Current?.Dispatcher?.CheckAccess() == false)
        {
            Application.Current.Dispatcher.Invoke(() => _itemPropertyChanged?.Invoke(sender, new ItemPropertyChangedEventArgs<T>(typedItem, e.PropertyName)));
        }
        else
        {
            _itemPropertyChanged?.Invoke(sender, new ItemPropertyChangedEventArgs<T>(typedItem, e.PropertyName));
        }
    }
}

/// <summary>
/// Carries the item whose property changed and the name of the changed property.
/// </summary>
public class ItemPropertyChangedEventArgs<T> : EventArgs
{
    public ItemPropertyChangedEventArgs(T item, string propertyName)
    {
        Item = item;
        PropertyName = propertyName;
    }

    public T Item { get; }
    public string PropertyName { get; }
}
