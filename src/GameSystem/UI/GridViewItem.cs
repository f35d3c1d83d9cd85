/*
 * One grid cell. It exposes its icon, rarity frames and selection frame for the owner to fill, and
 * turns the LongTapItem's click and long-click events into one callback carrying the cell's index
 * and a long-press flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	/// <summary>
	/// GridViewのセル.
	/// </summary>
	public class GridViewItem : MonoBehaviour
	{
		#region SerializeField

		/// <summary>アイコン</summary>
		[SerializeField]
		private RawImage m_Image = null;

		/// <summary>レア度の枠</summary>
		[SerializeField]
		private Image[] m_Rare = new Image[0];

		/// <summary>選択中の枠</summary>
		[SerializeField]
		private Image m_Selected = null;

		/// <summary>クリックと長押し</summary>
		[SerializeField]
		private LongTapItem m_LongTapItem = null;

		#endregion

		#region Fields

		/// <summary>
		/// Set by Setup to the data index this cell currently shows.
		/// </summary>
		private int m_Index;
		private Action<int, GridViewItem, bool> m_Callback;

		#endregion

		#region Properties

		/// <summary>アイコン</summary>
		public RawImage image
		{
			get { return m_Image; }
		}

		/// <summary>レア度の枠</summary>
		public Image[] rare
		{
			get { return m_Rare; }
		}

		/// <summary>選択中の枠</summary>
		public Image selected
		{
			get { return m_Selected; }
		}

		#endregion

		#region Unity lifecycle

		private void Awake()
		{
			if (m_LongTapItem != null)
			{
				// Listeners are added once at Awake, while Setup can change the index and callback
				// many times, so reused cells report their current index.
				m_LongTapItem.onClickAction.AddListener(OnClick);
				m_LongTapItem.onLongClickAction.AddListener(OnLongClick);
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// データの番号とクリック時の処理を設定
		/// </summary>
		internal void Setup(int index, Action<int, GridViewItem, bool> callback)
		{
			m_Index = index;
			m_Callback = callback;
		}

		/// <summary>クリック</summary>
		public void OnClick()
		{
			// Before Setup there is no callback, and clicks are ignored.
			if (m_Callback != null)
			{
				m_Callback(m_Index, this, false);
			}
		}

		/// <summary>長押し</summary>
		public void OnLongClick()
		{
			if (m_Callback != null)
			{
				m_Callback(m_Index, this, true);
			}
		}

		#endregion
	}
}
