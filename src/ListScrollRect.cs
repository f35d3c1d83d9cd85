/*
 * Scroll view that gets its items from an IContentFiller on this object or a parent and keeps them
 * in order under the content. Each fill asks for the count, then for each index asks for the type
 * and an object. The previous object at that index is offered back for reuse when its type is
 * unchanged, and any object the filler does not return is destroyed. Start builds the list once if
 * nothing is shown yet, and the end of each drag fills it again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// IContentFillerからアイテムを受け取って並べるScrollRect.
/// </summary>
public class ListScrollRect : ScrollRect
{
	#region Fields

	/// <summary>アイテムを渡すもの</summary>
	private IContentFiller m_ContentFiller;

	/// <summary>表示中のアイテム</summary>
	private List<GameObject> m_Items = new List<GameObject>();

	/// <summary>表示中のアイテムの種類</summary>
	private List<int> m_ItemTypes = new List<int>();

	#endregion

	#region Properties

	/// <summary>
	/// このオブジェクトか親のIContentFiller
	/// </summary>
	private IContentFiller contentFiller
	{
		get
		{
			if (m_ContentFiller == null)
			{
				// The true argument includes inactive objects, and this object's own filler comes
				// first. The result is cached once found; while none is found, the search is
				// repeated on each access.
				var fillers = GetComponentsInParent<IContentFiller>(true);
				if (fillers.Length > 0)
				{
					m_ContentFiller = fillers[0];
				}
			}
			return m_ContentFiller;
		}
	}

	/// <summary>
	/// アイテムの親 (contentがなければこのオブジェクト)
	/// </summary>
	private Transform itemParent
	{
		get
		{
			if (content != null)
			{
				return content;
			}
			return transform;
		}
	}

	#endregion

	#region MonoBehaviour

	/// <summary>
	/// 最初の表示で、まだ並べていなければ並べる
	/// </summary>
	private void Start()
	{
		// Skips the build when something already filled the list before Start.
		if (m_Items.Count == 0)
		{
			RebuildContent();
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// アイテムを更新する (数に合わせて増減)
	/// </summary>
	public void RefreshContent()
	{
		FillContent();
	}

	/// <summary>
	/// 全部消して作り直す
	/// </summary>
	public void RebuildContent()
	{
		foreach (var item in m_Items)
		{
			// Everything is destroyed first, so FillContent has nothing to offer for reuse and
			// every item is requested anew.
			RemoveItem(item);
		}
		m_Items.Clear();
		m_ItemTypes.Clear();

		FillContent();
	}

	/// <summary>
	/// ドラッグの終わりに表示範囲のアイテムを取り直す (最後で次のページを読む)
	/// </summary>
	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		FillContent();
	}

	#endregion

	#region Private methods

	/// <summary>
	/// アイテムを取得して並べる (同じ番号・種類は再利用)
	/// </summary>
	private void FillContent()
	{
		var filler = contentFiller;
		int count = (filler != null) ? filler.GetItemCount() : 0;

		var items = new List<GameObject>(count);
		var itemTypes = new List<int>(count);

		for (int i = 0; i < count; ++i)
		{
			int itemType = filler.GetItemType(i);
			GameObject old = (i < m_Items.Count) ? m_Items[i] : null;
			// Reuse is offered only when the type at this index matches the last fill; when the
			// type has changed, the filler gets null.
			GameObject reused = (old != null && m_ItemTypes[i] == itemType) ? old : null;

			GameObject obj = filler.GetListItem(i, itemType, reused);
			// The filler may return the old object, a new one or null; an old object that is not
			// returned is destroyed.
			if (old != null && old != obj)
			{
				RemoveItem(old);
			}
			if (obj != null)
			{
				if (obj.transform.parent != itemParent)
				{
					obj.transform.SetParent(itemParent, false);
				}
				// Appending each object in index order keeps the sibling order equal to the item
				// order.
				obj.transform.SetAsLastSibling();
				if (!obj.activeSelf)
				{
					obj.SetActive(true);
				}
			}

			// Null results are stored too, so indexes stay aligned with the filler's.
			items.Add(obj);
			itemTypes.Add(itemType);
		}

		// When the list shrinks, objects beyond the new count are destroyed.
		for (int i = count; i < m_Items.Count; ++i)
		{
			RemoveItem(m_Items[i]);
		}

		m_Items = items;
		m_ItemTypes = itemTypes;
	}

	/// <summary>
	/// 表示しなくなったアイテムを消す
	/// </summary>
	private static void RemoveItem(GameObject item)
	{
		if (item != null)
		{
			// Hidden at once, because Destroy only takes effect at the end of the frame.
			item.SetActive(false);
			Destroy(item);
		}
	}

	#endregion
}
