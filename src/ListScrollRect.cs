using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// ScrollRect whose items come from the IContentFiller on its object or above it, laid out in order under its content.
/// </summary>
public class ListScrollRect : ScrollRect
{
	#region Fields

	/// <summary>The filler that gives the items</summary>
	private IContentFiller m_ContentFiller;

	/// <summary>Shown items, in order</summary>
	private List<GameObject> m_Items = new List<GameObject>();

	/// <summary>Type of each shown item</summary>
	private List<int> m_ItemTypes = new List<int>();

	#endregion

	#region Properties

	/// <summary>
	/// The IContentFiller on this object or its parents
	/// </summary>
	private IContentFiller contentFiller
	{
		get
		{
			if (m_ContentFiller == null)
			{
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
	/// Where the items are placed: the content, or this object when no content is set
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
	/// Fills the items when the list is first shown, if the filler has not filled it yet
	/// </summary>
	private void Start()
	{
		if (m_Items.Count == 0)
		{
			RebuildContent();
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Fills the shown items again; items are added or removed to match the filler's count
	/// </summary>
	public void RefreshContent()
	{
		FillContent();
	}

	/// <summary>
	/// Removes all items and makes them again from the filler
	/// </summary>
	public void RebuildContent()
	{
		foreach (var item in m_Items)
		{
			RemoveItem(item);
		}
		m_Items.Clear();
		m_ItemTypes.Clear();

		FillContent();
	}

	/// <summary>
	/// The content has been dragged: the rows that scrolled into view are asked for again (the filler loads its next page at the last one)
	/// </summary>
	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		FillContent();
	}

	#endregion

	#region Private methods

	/// <summary>
	/// Asks the filler for each item, reusing the shown object of the same index and type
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
			GameObject reused = (old != null && m_ItemTypes[i] == itemType) ? old : null;

			GameObject obj = filler.GetListItem(i, itemType, reused);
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
				obj.transform.SetAsLastSibling();
				if (!obj.activeSelf)
				{
					obj.SetActive(true);
				}
			}

			items.Add(obj);
			itemTypes.Add(itemType);
		}

		for (int i = count; i < m_Items.Count; ++i)
		{
			RemoveItem(m_Items[i]);
		}

		m_Items = items;
		m_ItemTypes = itemTypes;
	}

	/// <summary>
	/// Hides and destroys an item no longer shown
	/// </summary>
	private static void RemoveItem(GameObject item)
	{
		if (item != null)
		{
			item.SetActive(false);
			Destroy(item);
		}
	}

	#endregion
}
