// Stand-in for Spine.ExposedList: spine-csharp's list whose array (Items) and Count are read directly.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
	public class ExposedList<T> : IEnumerable<T>
	{
		/// <summary>The array behind the list; only the first Count items are in it.</summary>
		public T[] Items = new T[4];
		public int Count;

		internal void Add(T item)
		{
			if (Count == Items.Length) { Array.Resize(ref Items, Items.Length * 2); }
			Items[Count++] = item;
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < Count; i++) { yield return Items[i]; }
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
