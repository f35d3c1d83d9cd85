using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	/// <summary>
	/// Colour picker: one button per colour entry; a click raises onClickItem with the entry's index.
	/// </summary>
	public class ColorSelectionView : MonoBehaviour
	{
		#region Types

		/// <summary>
		/// A colour entry
		/// </summary>
		[Serializable]
		public class Item
		{
			/// <summary>Colour shown on the button</summary>
			public Color color = Color.white;
		}

		#endregion

		#region SerializeField

		/// <summary>Button prefab of one colour</summary>
		[SerializeField]
		private Button m_ItemPrefab = null;

		/// <summary>Where the buttons are placed (this object when not set)</summary>
		[SerializeField]
		private RectTransform m_Content = null;

		#endregion

		#region Fields

		private List<Item> m_DataSource;
		private List<Button> m_Buttons = new List<Button>();

		#endregion

		#region Events

		/// <summary>A colour was clicked: its index and button object</summary>
		public event Action<int, GameObject> onClickItem;

		#endregion

		#region Properties

		/// <summary>
		/// The colours shown; setting it makes the buttons again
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
					button.gameObject.SetActive(false);
					Destroy(button.gameObject);
				}
			}
			m_Buttons.Clear();

			if (m_DataSource == null || m_ItemPrefab == null)
			{
				return;
			}

			for (int i = 0; i < m_DataSource.Count; ++i)
			{
				var button = Instantiate(m_ItemPrefab, itemParent);
				button.gameObject.SetActive(true);

				var image = button.GetComponent<Image>();
				if (image != null && m_DataSource[i] != null)
				{
					image.color = m_DataSource[i].color;
				}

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
