using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	/// <summary>
	/// A cell of a GridView: icon, rarity frames and selected frame; reports its click and long click to the GridView.
	/// </summary>
	public class GridViewItem : MonoBehaviour
	{
		#region SerializeField

		/// <summary>Icon</summary>
		[SerializeField]
		private RawImage m_Image = null;

		/// <summary>Rarity frames, one per rarity</summary>
		[SerializeField]
		private Image[] m_Rare = new Image[0];

		/// <summary>Selected frame</summary>
		[SerializeField]
		private Image m_Selected = null;

		/// <summary>Takes the click and the long click</summary>
		[SerializeField]
		private LongTapItem m_LongTapItem = null;

		#endregion

		#region Fields

		private int m_Index;
		private Action<int, GridViewItem, bool> m_Callback;

		#endregion

		#region Properties

		/// <summary>Icon</summary>
		public RawImage image
		{
			get { return m_Image; }
		}

		/// <summary>Rarity frames, one per rarity</summary>
		public Image[] rare
		{
			get { return m_Rare; }
		}

		/// <summary>Selected frame</summary>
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
				m_LongTapItem.onClickAction.AddListener(OnClick);
				m_LongTapItem.onLongClickAction.AddListener(OnLongClick);
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Sets the data index of this cell and what to call when it is clicked
		/// </summary>
		internal void Setup(int index, Action<int, GridViewItem, bool> callback)
		{
			m_Index = index;
			m_Callback = callback;
		}

		/// <summary>Click</summary>
		public void OnClick()
		{
			if (m_Callback != null)
			{
				m_Callback(m_Index, this, false);
			}
		}

		/// <summary>Long click</summary>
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
