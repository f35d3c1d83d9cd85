/*
 * Raises CollectionChanged after each insert, removal, replacement and clear by overriding the
 * four change hooks of Collection<T>, which Add, Insert, Remove, the indexer setter and Clear all
 * go through. The event args carry no detail of what changed, so a listener has to read the whole
 * list again.
 */
using System;
using System.Collections.ObjectModel;

namespace Galtelor.Unity3d.ObservableCollection
{
    /// <summary>
    /// 変更のたびに CollectionChanged を出すリスト (InfiniteScroll のデータ).
    /// </summary>
    public class ObservableCollection<T> : Collection<T>, INotifyCollectionChanged
    {
        public event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnCollectionChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnCollectionChanged();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            OnCollectionChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnCollectionChanged();
        }

        void OnCollectionChanged()
        {
            // Copies the delegate first, so an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            var handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, new NotifyCollectionChangedEventArgs());
            }
        }
    }
}
