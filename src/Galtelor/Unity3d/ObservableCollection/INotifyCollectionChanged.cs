/*
 * Declares the one event that a collection raises when its items are added, removed, replaced or
 * cleared.
 */
using System;

namespace Galtelor.Unity3d.ObservableCollection
{
    /// <summary>
    /// 要素の追加・削除・置き換えを通知するコレクション.
    /// </summary>
    public interface INotifyCollectionChanged
    {
        event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;
    }
}
