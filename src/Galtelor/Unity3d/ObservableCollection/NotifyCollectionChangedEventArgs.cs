using System;

namespace Galtelor.Unity3d.ObservableCollection
{
    /// <summary>
    /// Sent with INotifyCollectionChanged.CollectionChanged: the collection changed and its items are to be read again.
    /// </summary>
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
    }
}
