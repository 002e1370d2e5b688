/*
 * Keeps a PropertyChanged handler on each item that implements INotifyPropertyChanged. Handlers
 * are added on insert and set, and removed on set, remove and clear, so only items still held keep
 * one. When a BaseEntity item reports a property that its ShouldNotifyCollection accepts, the
 * collection raises a Replace of that item with itself at its index.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Rendator
{
    /// <summary>
    /// An ObservableCollection that also redraws when an item changes a property for which the
    /// item's ShouldNotifyCollection is true.
    /// </summary>
    public class ExtendedObservableCollection<T> : ObservableCollection<T>
    {
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Subscribe(item);
        }

        protected override void SetItem(int index, T item)
        {
            // The outgoing item loses its handler first, otherwise its later changes would still
            // raise events here.
            Unsubscribe(this[index]);
            base.SetItem(index, item);
            Subscribe(item);
        }

        protected override void RemoveItem(int index)
        {
            Unsubscribe(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            // Handlers come off before base.ClearItems empties the list, while the items can still
            // be enumerated.
            foreach (var item in this)
            {
                Unsubscribe(item);
            }
            base.ClearItems();
        }

        void Subscribe(T item)
        {
            if (item is INotifyPropertyChanged observable)
            {
                observable.PropertyChanged += OnItemPropertyChanged;
            }
        }

        void Unsubscribe(T item)
        {
            if (item is INotifyPropertyChanged observable)
            {
                observable.PropertyChanged -= OnItemPropertyChanged;
            }
        }

        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var entity = sender as BaseEntity;
            if (entity != null && entity.ShouldNotifyCollection(e.PropertyName))
            {
                // IndexOf gives the first equal position, so an item held twice is always reported
                // at its first index.
                var index = IndexOf((T)sender);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, sender, sender, index));
            }
        }
    }
}
