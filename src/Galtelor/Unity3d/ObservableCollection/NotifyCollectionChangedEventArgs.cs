using System;

namespace Galtelor.Unity3d.ObservableCollection
{
    /// <summary>
    /// CollectionChanged の引数 (要素を読み直す).
    /// </summary>
    public class NotifyCollectionChangedEventArgs : EventArgs
    {
    }
}
