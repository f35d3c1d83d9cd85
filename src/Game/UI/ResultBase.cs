/*
 * Popup listing acquired items. Initialize sets the title and clones one row per result from a
 * hidden template, and OnClose destroys the popup and then calls the close callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	/// <summary>
	/// 獲得結果のポップアップ.
	/// </summary>
	public class ResultBase : MonoBehaviour
	{
		[SerializeField]
		private Text m_Title;
		[SerializeField]
		private Transform m_Content;
		[SerializeField]
		private ResultItem m_ItemPrefab;

		private Action m_OnClose;

		public void Initialize(ResultItem.ResultInfo[] items, string title, Action onClose)
		{
			m_Title.text = title;
			m_OnClose = onClose;
			// The template stays in the layout but hidden, and each clone is switched on
			// individually.
			m_ItemPrefab.gameObject.SetActive(false);
			foreach (var info in items)
			{
				var item = Instantiate(m_ItemPrefab, m_Content);
				item.gameObject.SetActive(true);
				item.Setup(info);
			}
		}

		/// <summary>
		/// 閉じるボタン.
		/// </summary>
		public void OnClose()
		{
			Destroy(gameObject);
			if (m_OnClose != null)
			{
				m_OnClose();
			}
		}
	}
}
