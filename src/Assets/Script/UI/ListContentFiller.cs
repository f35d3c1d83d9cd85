/*
 * Supplies a ListScrollRect with objects built from a TData list, answering item count, type and
 * object requests as an IContentFiller. GetListItem creates an object only when no reused one is
 * passed, either through m_CreateItemObject or by cloning the prefab, and binds data with Setup.
 * Callers edit the list with AddItem, RemoveItem or Clear, then call RefleshContent or
 * RebuildContent. The scroll rect stays hidden after Awake until an item is fetched, and the
 * m_Nothing placeholder shows when the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameSystem.UI
{
	public abstract class ListContentFiller<TBehaviour, TData> : MonoBehaviour, IContentFiller where TBehaviour : ListContentItem<TData>
	{
		public delegate void GetListItemDelegate(int index);
		public GetListItemDelegate m_GetListItemDelegate;

		public delegate GameObject CreateItemObject(TData data);
		public CreateItemObject m_CreateItemObject;             // これを定義しておけばGetListItemでのオブジェクト生成に使われる

		[SerializeField]
		private ListScrollRect m_ListScrollRect;
		[SerializeField]
		private TBehaviour m_Prefab;
		[SerializeField]
		private GameObject m_Nothing;

		private List<TData> m_List;

		public List<TData> itemList
		{
			get
			{
				return m_List;
			}
		}


		protected virtual void Awake()
		{
			m_List = new List<TData>();
			m_ListScrollRect.gameObject.SetActive(false);
			SetNothing(false);
		}

		public GameObject GetListItem(int index, int itemType, GameObject obj)
		{
			// A non-null obj is reused from the scroll rect, so only Setup runs again.
			if (null == obj)
			{
				if (m_CreateItemObject != null)
				{
					obj = m_CreateItemObject(m_List[index]);
				}
				else
				{
					obj = Instantiate(m_Prefab.gameObject);
				}
			}
			obj.GetComponent<TBehaviour>().Setup(m_List[index]);
			// Shows the scroll rect again after Awake or an empty refresh has hidden it.
			m_ListScrollRect.gameObject.SetActive(true);

			if (m_GetListItemDelegate != null)
			{
				m_GetListItemDelegate(index);
			}

			return obj;
		}

		public void SetNothing(bool isActive)
		{
			if (null != m_Nothing)
			{
				m_Nothing.SetActive(isActive);
			}
		}

		public void SetPrefab(TBehaviour prefab)
		{
			m_Prefab = prefab;
		}

		public int GetItemCount()
		{
			return m_List.Count;
		}

		/// <summary>
		/// Every item has type 0 unless a subclass overrides this.
		/// </summary>
		public virtual int GetItemType(int index)
		{
			return 0;
		}

		public void AddItem(TData info)
		{
			m_List.Add(info);
		}

		public void RemoveItem(TData info)
		{
			// Removes only the first entry equal to info.
			m_List.Remove(info);
		}

		public void RefleshContent()
		{
			if (m_List.Count <= 0)
			{
				m_ListScrollRect.gameObject.SetActive(false);
				SetNothing(true);
			}
			else
			{
				SetNothing(false);
			}

			m_ListScrollRect.RefreshContent();
		}

		public void RebuildContent()
		{
			m_ListScrollRect.RebuildContent();
			if (m_List.Count <= 0)
			{
				m_ListScrollRect.gameObject.SetActive(false);
				SetNothing(true);
			}
			else
			{
				SetNothing(false);
			}
		}

		public void Clear()
		{
			m_List.Clear();
		}
	}
}
