/*
 * Draws one row of the consumable list and forwards a tap on it to the owning list. Init fills in
 * the name and the "x count" text, starts an icon load only when the item id differs from the
 * previous one, and sets a stamina badge. Update shows the icon once a texture has arrived. The
 * row index saved by Init is what OnButtonClicked passes back.
 */
using Game.Asset;
using GameSystem.Pattern;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    public class ConsumptionItemListItem : MonoBehaviour
    {
        [SerializeField]
        private ConsumptionItemList itemList = null;

		[SerializeField]
		private RawImage iconImage;
		
		[SerializeField]
		private RawImage	subIconImage;

		[SerializeField]
		private Text nameText;

		[SerializeField]
		private Text numText;

		/// <summary>
		/// Badge textures keyed by recovery amount; they are consulted only for Stamina-category
		/// items.
		/// </summary>
		[SerializeField]
		private List<RecoveryData> m_RecoveryList;

        private int itemIndex;

		/// <summary>
		/// 前回設定したアイテム（別アイテムの場合のみ画像の再読み込みを行う）
		/// </summary>
		private Master.Item.Index.Item m_Item;


		/// <summary>
		/// 初期化
		/// </summary>
		public void Init(int id, int num, int index)
		{
			var masterData = Singleton<Master.Item.ItemIndexMasterData>.Instance;
			var item = masterData[id];

			nameText.text = item.name;
			numText.text = ($"x {num}");
			// アイコンは、別アイテムの場合のみ再読み込みを行う
			if (m_Item == null || m_Item.item_id != id)
			{
				iconImage.texture = null;
				iconImage.gameObject.SetActive(false);
				Singleton<IconLoader>.Instance.LoadItemIcon(iconImage, id);
			}

			subIconImage.gameObject.SetActive(false);
			
			if( m_RecoveryList != null && item.category == (int)ItemCategory.Stamina)
			{
				foreach( var data in m_RecoveryList)
				{
					// Each matching entry overwrites the badge, so when m_num values repeat, the
					// last match in the list is the one shown.
					if( data.m_num == item.recovery_point)
					{
						subIconImage.texture	=	data.m_IconData;
						subIconImage.gameObject.SetActive(true);
					}						
				}
			}

			// Kept for OnButtonClicked, which hands it to ConsumptionItemList.OnItemClicked as an
			// index into that list's filtered array.
			itemIndex	=	index;
			m_Item = item;
		}
		private void Update()
		{
			// アセット読み込みが完了していたら画像表示
			if (!iconImage.gameObject.activeSelf && iconImage.texture != null)
			{
				iconImage.gameObject.SetActive(true);
			}
		}
		/// <summary>
		/// 選択時のボタンイベント
		/// </summary>
		public void OnButtonClicked()
		{
			itemList.OnItemClicked(itemIndex);
		}

		[System.Serializable]
		public class RecoveryData
		{
			[SerializeField]
			internal int						m_num;
			[SerializeField]
			internal Texture2D					m_IconData;
		}
	}
}
