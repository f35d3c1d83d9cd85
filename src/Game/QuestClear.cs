/*
 * Popup for a cleared quest: Initialize shows the title with no rewards and no close button, then
 * sends the clear to the server. On success each bonus gets a row and is routed by its type into
 * avatar or room inventory, coins or a consumable flag; the level info is applied and the close
 * button appears. On failure an OK dialog destroys the popup. Closing destroys it and then calls
 * the callback that was passed in.
 */
using System;
using System.Collections.Generic;
using Game.Avatar.Coorde;
using Game.Common.UI;
using Game.Network;
using Game.Room;
using GameSystem;
using GameSystem.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
	/// <summary>
	/// クエスト達成のポップアップ ("Prefab/QuestClear").
	/// 達成をサーバーに送り、報酬を受け取って一覧にする.
	/// </summary>
	public class QuestClear : MonoBehaviour
	{
		// クエスト報酬の配布フラグ
		const int DIST_FLAG = 7;

		[SerializeField]
		private Text m_Title;
		[SerializeField]
		private Transform m_Content;
		[SerializeField]
		private RewardInfo m_RewardItem;
		[SerializeField]
		private GameObject m_CloseButton;

		private Action m_OnClose;

		public void Initialize(QuestListData.Quest quest, Action onClose)
		{
			m_OnClose = onClose;
			m_Title.text = quest.title;
			// Hides the template row and the close button until the reply arrives, so the popup
			// cannot be closed from its button while the request is out.
			m_RewardItem.gameObject.SetActive(false);
			m_CloseButton.SetActive(false);

			var form = new WWWForm();
			form.AddField("quest_id", quest.id);
			Apis.WebRequest<QuestClearData>("quest/clear.json", form, OnClear);
		}

		void OnClear(QuestClearData result)
		{
			if (result == null || result.status != 0)
			{
				PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Quest, Texts.Family.Dialog, 0), () =>
				{
					Destroy(gameObject);
				});
				return;
			}

			var avatars = new List<CommonData.BuyIDs>();
			var rooms = new List<CommonData.BuyIDs>();
			var isItem = false;
			// A missing bonus list counts as empty.
			foreach (var bonus in result.data.bonus_info ?? new CommonData.BonusInfo[0])
			{
				var item = Instantiate(m_RewardItem, m_Content);
				item.gameObject.SetActive(true);
				item.Init(bonus);

				switch (bonus.item_type)
				{
					case ItemType.Avatar:
						avatars.Add(new CommonData.BuyIDs() { id = bonus.item_info.inventory_info.id, item_id = bonus.item_id });
						break;
					case ItemType.Room:
						rooms.Add(new CommonData.BuyIDs() { id = bonus.item_info.inventory_info.id, item_id = bonus.item_id });
						break;
					case ItemType.Consume:
						// Consumables only set a flag; the item list is fetched once after the
						// loop, however many consumables there were.
						isItem = true;
						break;
					case ItemType.Coin:
						GameManager.Instance.AddCoin(bonus.count, true);
						break;
				}
			}

			// Avatar rewards and room rewards are each added in one batch, marked with this
			// class's quest reward flag.
			if (avatars.Count > 0)
			{
				CoordeModel.Instance.AddInventory(avatars.ToArray(), DIST_FLAG);
			}
			if (rooms.Count > 0)
			{
				RoomServerDataModel.Instance.AddInventory(rooms.ToArray(), DIST_FLAG);
			}
			if (isItem)
			{
				GameManager.Instance.GetItemList();
			}
			GameManager.Instance.AddLevel(result.data.level_info);

			m_CloseButton.SetActive(true);
		}

		/// <summary>
		/// 閉じるボタン.
		/// </summary>
		public void OnClose()
		{
			// Unity runs Destroy at the end of the frame, so the callback below still runs.
			Destroy(gameObject);
			if (m_OnClose != null)
			{
				m_OnClose();
			}
		}
	}
}
