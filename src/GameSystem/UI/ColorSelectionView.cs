/*
 * Builds one button per color item from a prefab and rebuilds them all whenever DataSource is
 * assigned. Clicks are reported through onClickItem with the item's index and the button object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	/// <summary>
	/// 色の選択.
	/// </summary>
	public class ColorSelectionView : MonoBehaviour
	{
		#region Types

		/// <summary>
		/// 色の項目
		/// </summary>
		[Serializable]
		public class Item
		{
			/// <summary>ボタンの色</summary>
			public Color color = Color.white;
		}

		#endregion

		#region SerializeField

		/// <summary>色のボタンのプレハブ</summary>
		[SerializeField]
		private Button m_ItemPrefab = null;

		/// <summary>ボタンの親 (未設定ならこのオブジェクト)</summary>
		[SerializeField]
		private RectTransform m_Content = null;

		#endregion

		#region Fields

		/// <summary>
		/// Buttons are kept in the same order as m_DataSource, so a button's position matches its
		/// color index.
		/// </summary>
		private List<Item> m_DataSource;
		private List<Button> m_Buttons = new List<Button>();

		#endregion

		#region Events

		/// <summary>色が押された (番号とボタン)</summary>
		public event Action<int, GameObject> onClickItem;

		#endregion

		#region Properties

		/// <summary>
		/// 表示する色 (設定するとボタンを作り直す)
		/// </summary>
		public List<Item> DataSource
		{
			get { return m_DataSource; }
			set
			{
				m_DataSource = value;
				CreateButtons();
			}
		}

		#endregion

		#region Private methods

		private Transform itemParent
		{
			get { return m_Content != null ? m_Content : transform; }
		}

		private void CreateButtons()
		{
			foreach (var button in m_Buttons)
			{
				if (button != null)
				{
					// Deactivated first because Destroy only takes effect at frame end; this hides
					// the old buttons and drops them from the layout at once.
					button.gameObject.SetActive(false);
					Destroy(button.gameObject);
				}
			}
			m_Buttons.Clear();

			// Assigning null, or having no prefab, leaves no buttons.
			if (m_DataSource == null || m_ItemPrefab == null)
			{
				return;
			}

			for (int i = 0; i < m_DataSource.Count; ++i)
			{
				var button = Instantiate(m_ItemPrefab, itemParent);
				button.gameObject.SetActive(true);

				var image = button.GetComponent<Image>();
				// A null item or a prefab without an Image keeps the prefab's own color.
				if (image != null && m_DataSource[i] != null)
				{
					image.color = m_DataSource[i].color;
				}

				// Copied on each iteration so every listener keeps its own index rather than the
				// loop's final value.
				int index = i;
				button.onClick.AddListener(() => OnItemClicked(index, button.gameObject));
				m_Buttons.Add(button);
			}
		}

		private void OnItemClicked(int index, GameObject obj)
		{
			if (onClickItem != null)
			{
				onClickItem(index, obj);
			}
		}

		#endregion
	}
}
