using System;

namespace Galtelor.Unity3d.ObservableCollection
{
    /// <summary>
    /// A collection that tells when items are added, removed or replaced, so that a bound control can rebind.
    /// </summary>
    public interface INotifyCollectionChanged
    {
        event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;
    }
}
