/*
 * Top information bar: shows the page title, toggles the back, background and shop objects, and
 * runs back-button handlers kept on a stack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	/// <summary>
	/// 画面上部の情報バー.
	/// </summary>
	public class NavigationBar : MonoBehaviour
	{
		[SerializeField]
		private Text m_Title;
		[SerializeField]
		private GameObject m_BackButton;
		[SerializeField]
		private GameObject m_BackGround;
		[SerializeField]
		private GameObject m_ShopButton;

		public Main.eInfoMode m_Mode;
		public int m_StockSortingOrder;
		// コイン、チケット、スタミナ、レベル、ガチャチケットの表示
		public eStatusParam[] m_StatusParam;

		/// <summary>
		/// The last title set by NewSetTitle, kept so RestartTitle can put it back after the text
		/// was changed.
		/// </summary>
		private string m_TitleText;

		/// <summary>
		/// 戻るボタンで実行する処理 (一番上を押すたびに実行).
		/// </summary>
		public Stack<Action> onBackButtonClicked { get; } = new Stack<Action>();

		public bool isEnableBackButton
		{
			set { m_BackButton.SetActive(value); }
		}

		public bool isEnableBackGround
		{
			set { m_BackGround.SetActive(value); }
		}

		public bool isEnableShopButton
		{
			set { m_ShopButton.SetActive(value); }
		}

		public void NewSetTitle(string title, int titleNumber = -1)
		{
			m_TitleText = title;
			m_Title.text = title;
		}

		/// <summary>
		/// 再表示の時にタイトルを戻す.
		/// </summary>
		public void RestartTitle()
		{
			m_Title.text = m_TitleText;
		}

		/// <summary>
		/// 戻るボタン押下.
		/// </summary>
		public void OnBackButtonClicked()
		{
			if (onBackButtonClicked.Count > 0)
			{
				// This only peeks, so the handler stays on the stack and runs again on every press
				// until its owner pops it. An empty stack makes the press do nothing.
				onBackButtonClicked.Peek()();
			}
		}
	}
}
