/*
 * Lets the user pick up to TRADE_MAX of their own avatar and furniture items for a new trade
 * request or a reply, and passes them on to TradeConfirm. Awake reads the mode and id from the
 * param table, the same way TradeConfirm does. Start waits for HttpManager to go idle, then fills
 * the two inventory lists with the entries whose use_flag is false. Two tabs swap isAvatar, the
 * icon loader and the active selection list. Selections are indices into the inventory lists, kept
 * per tab, so a pick survives a tab change.
 */
namespace Game.Page
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using System.Linq;
	using UniRx;
	using UniRx.Triggers;
	using GameSystem.UI;
	using GameSystem.Window;
	using GameSystem.NetWork;
	using GameSystem.Pattern;
	using GameSystem;
	using GameSystem.Scene;
	using Game.Common;
    using Master.Avatar;
    using Master.Room;
    using static Proto.AvatarBag.List;
    using static Proto.Room.FurnitureListData;

    public class TradeSelect : Game.Page.PageBehaviour, GridView.IGridView
	{
		/// <summary>
		/// FROM画面から渡ってくる情報格納用
		/// </summary>
		public class SelectionItem
		{
			public ItemType type;
			public int item_id;
			public int uniq_id;
		}

		/// <summary>
		/// A total across both tabs: three avatars plus three room items (6) is refused at Next.
		/// </summary>
		public const int TRADE_MAX = 5;

		#region Game Objects.

		/// <summary>
		/// Page内GridView
		/// </summary>
		[SerializeField] private GridView view = null;

		#endregion

		#region Private members.

		/// <summary>
		/// サーバアイテム管理制御
		/// </summary>
		private ListUpControl m_ListUp = null;

		/// <summary>
		/// 管理対象のリスト参照
		/// </summary>
		private List<int> selectionItemList = null;

		/// <summary>
		/// アイコン読み込み時の処理指定用
		/// </summary>
		private Action<UnityEngine.UI.RawImage, int> loadIcon = null;

		/// <summary>
		/// 申請はIDが手に入らない
		/// </summary>
		private int id;
		/// <summary>
		/// 返信時はtrue
		/// </summary>
		private bool isReply;

		/// <summary>
		/// 仲介処理
		/// </summary>
		private PostTrade m_PostTrade;

		/// <summary>
		/// Current tab; every GridView callback uses it to choose the inventory list and the master
		/// table.
		/// </summary>
		private bool isAvatar = true;
		/// <summary>
		/// Owned avatar entries not in use; selection indices point into this list, so it must not
		/// be reordered after Start.
		/// </summary>
		private List<AvatarInventory> avatarInventory = new List<AvatarInventory>();
		private List<Inventory> roomInventory = new List<Inventory>();

		/// <summary>
		/// 選択したアバターアイテムのID
		/// </summary>
		private List<int> selectionAvatarItemList = new List<int>();

		/// <summary>
		/// 選択した部屋アイテムのID
		/// </summary>
		private List<int> selectionRoomItemList = new List<int>();

		#endregion

		/// <summary>
		/// Use this for initialization
		/// </summary>
		private void Awake()
		{
			base.Awake();

			// POST_TRADE is optional here, so m_PostTrade may stay null; OnStateBack checks it.
			if ( DontDestroyClass.ParamTable(this).ContainsKey(PostTrade.POST_TRADE) )
			{
				m_PostTrade = DontDestroyClass.ParamTable<PostTrade>(this, PostTrade.POST_TRADE);
			}

            // Same rule as TradeConfirm: USER_ID means a new request, and otherwise REQUEST_ID
            // must be present. The id is passed on under the matching key in OnNextButtonClicked.
            if (DontDestroyClass.ParamTable(this).ContainsKey( TradeConfirm.USER_ID ) )
            {
                id = DontDestroyClass.ParamTable<int>(this, TradeConfirm.USER_ID);
                isReply = false;
            }
            else
			{
                id = DontDestroyClass.ParamTable<int>(this, TradeConfirm.REQUEST_ID);
                isReply = true;
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private IEnumerator Start()
		{
            // The lists are read only after HttpManager is idle, and view.gridView is attached
            // after that, so grid callbacks do not reach this page before the inventories exist.
            m_ListUp = new ListUpControl(null);
			yield return new WaitWhile(() => SingletonMonoBehaviour<HttpManager>.Instance.isBusy);

			// ここで設定しておいて拡張処理を盛り込みやすいように
			selectionItemList = selectionAvatarItemList;
            // The avatar tab is the starting state, so its loader and selection list are set up
            // before the first Refresh.
            loadIcon = Singleton<Game.Asset.IconLoader>.Instance.LoadAvatarPartsIcon;

			view.gridView = this;

			// 重複しているアバター削除
			foreach ( var item in m_ListUp.m_FashionPluralList.GroupBy(item => item.avatar_id) )
			{
				// Grouping by avatar_id and keeping use_flag false entries adds every unused
				// entry. A group of three copies with one in use adds the other two, each at its
				// own index.
				var hidden = item.Where(v => !v.use_flag).ToList();
				for ( int i = 0; i < hidden.Count; ++i )
				{
					avatarInventory.Add(hidden[i]);
				}
			}
			// 重複している家具削除
			foreach ( var item in m_ListUp.m_InteriorPluralList.GroupBy(item => item.furniture_id) )
			{
				// Same filter for furniture: grouped by furniture_id, and every unused copy is
				// added.
				var hidden = item.Where(v => !v.use_flag).ToList();
				for ( int i = 0; i < hidden.Count; ++i )
				{
					roomInventory.Add(hidden[i]);
				}
			}

			// The first draw happens here, after both lists are filled.
			view.Refresh();
        }

		/// <summary>
		/// Raises the state back event.
		/// </summary>
		public override void OnStateBack()
		{
			base.OnStateBack();

			// From后面的接收处理
			if ( scene.param.ContainsKey(TradeConfirm.TRADE_RESULT) )
			{
				// Copies the result into the previous scene's params, so PostTradeDetail's own
				// OnStateBack also sees TRADE_RESULT and closes.
				scene.oldScene.param.Add(TradeConfirm.TRADE_RESULT, scene.param[TradeConfirm.TRADE_RESULT]);

				// 戻ってきた際のリフレッシュ
				if ( m_PostTrade != null )
				{
					m_PostTrade.RefleshContent();
				}
				Hide();
			}
		}

		#region Other Events.

		/// <summary>
		/// [Next]タップ時
		/// </summary>
		public void OnNextButtonClicked()
		{
            // The over-limit check runs before the empty check; only a total of 1 to 5 reaches
            // TradeConfirm.
            if ( selectionAvatarItemList.Count + selectionRoomItemList.Count > TRADE_MAX )
			{
				SingletonMonoBehaviour<PopupManager>.Instance.OpenOKDialogBox(string.Format("{0}個以上は交換できません。", TRADE_MAX));
			}
            else if ( selectionAvatarItemList.Count == 0 && selectionRoomItemList.Count == 0 )
            {
                // item count 0では進ませない
                SingletonMonoBehaviour<PopupManager>.Instance.OpenOKDialogBox("アイテムは選択されていません。");
			}
			else
			{
                List<TradeConfirm.TradeItemData> items = new List<TradeConfirm.TradeItemData>();
                // アバター
                foreach ( var item in selectionAvatarItemList )
                {
                    // Each stored value is an index into the inventory list. Avatars are added
                    // before room items, and each becomes master id plus inventory_id.
                    AvatarInventory data = avatarInventory[item];
                    items.Add(new TradeConfirm.TradeItemData() { type = ItemType.Avatar, id = data.avatar_id, uniq_id = data.inventory_id });
                }
                // 部屋
                foreach (var item in selectionRoomItemList)
                {
                    Inventory data = roomInventory[item];
                    items.Add(new TradeConfirm.TradeItemData() { type = ItemType.Room, id = data.furniture_id, uniq_id = data.inventory_id });
                }
                // The key mirrors the one read in Awake, so TradeConfirm starts in the same mode
                // with the same id.
                DontDestroyClass.ParamTable(this).Add(isReply ? TradeConfirm.REQUEST_ID : TradeConfirm.USER_ID, id);
                DontDestroyClass.ParamTable(this).Add(TradeConfirm.KEY_SELECTION_ITEM_LIST, items);
				GotoNext("TradeConfirm", false);
			}
		}

		/// <summary>
		/// [Close]タップ時
		/// </summary>
		public void OnCloseClicked()
		{
			Hide();
        }

        #endregion
        #region GridView.
        /// <summary>
        /// GridView情報取得
        /// </summary>
        /// <returns>The item count.</returns>
        public int GetItemCount()
		{
			// The count follows the active tab, so Refresh after a tab change redraws the other
			// list.
			return isAvatar ? avatarInventory.Count : roomInventory.Count;
        }

		/// <summary>
		/// GridView更新
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="item">Item.</param>
		public void OnUpdateItem( int index, GridViewItem item )
		{
			// Cells past the active list's length keep their previous content.
			var count = isAvatar ? avatarInventory.Count : roomInventory.Count;
			if ( index < count )
			{
				int id = isAvatar ? avatarInventory[index].avatar_id : roomInventory[index].furniture_id;
                // Rarity comes from the master table of the active tab, looked up by the master
                // id.
                int rareType = (int)(isAvatar ? Singleton<AvatarIndexMasterData>.Instance[id].rare : Singleton<FurnitureShopIndexMasterData>.Instance[id].rare);
				// loadIcon was set by the tab handlers to match isAvatar, so avatar and room icons
				// come from their own loaders.
				loadIcon(item.image, id);

                // レア度の
                for (int i = 0; i < item.rare.Length; i++)
                {
                    if (item.rare[i] != null)
                    {
                        // Turns on only the child whose position equals rareType; a rareType
                        // outside the array leaves all of them hidden.
                        item.rare[i].gameObject.SetActive(i == rareType);
                    }
                }

				// 選択されているかどうか
				var select = selectionItemList.FindIndex(i => { return index == i; });
				if ( select > -1 )
				{
					item.selected.gameObject.SetActive(true);
				}
				else
				{
					item.selected.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// GridView時のタップイベント
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="item">Item.</param>
		/// <param name="isLong">If set to <c>true</c> is long.</param>
		public void OnItemClicked( int index, GridViewItem item, bool isLong )
		{
			// A long press opens the item detail and leaves the selection as it is; a short tap
			// toggles the selection.
			if (isLong)
			{
				// 詳細
				AvatarInventory avatarInv = null;
				Inventory roomInv = null;
				if (isAvatar)
				{
					avatarInv = avatarInventory[index];
				}
				else
				{
					roomInv = roomInventory[index];
				}
				var info = new ItemDetail.ItemInfo();
				info.type = isAvatar ? ItemType.Avatar : ItemType.Room;
				// id is the inventory record id and item_id the master id; dist_flag and
				// gacha_name are copied from the owned entry.
				info.id = isAvatar ? avatarInv.id : roomInv.id;
				info.item_id = isAvatar ? avatarInv.avatar_id : roomInv.furniture_id;
				info.wishActive = false;
				info.sameActive = false;
				info.m_lock = false;
				info.mItemData = null;
				info.dist_flag = isAvatar ? avatarInv.dist_flag : roomInv.dist_flag;
				info.gacha_name = isAvatar ? avatarInv.gacha_name : roomInv.gacha_name;
				DontDestroyClass.ParamTable(this, "ITEM_INFO", info);
				GotoNext("ItemDetail", false);
			}
			else
			{
				int count = isAvatar ? avatarInventory.Count : roomInventory.Count;
				if ( index < count )
				{
					// 選択状態を切り替え
					item.selected.gameObject.SetActive(!item.selected.gameObject.activeSelf);

					// リストへの追加、削除
					if ( item.selected.gameObject.activeSelf )
					{
						// The mark's new state decides the list change, so the list and the mark
						// stay in step on each tap.
						selectionItemList.Add(index);
					}
					else
					{
						// Removes the first stored index equal to the tapped one; an index was
						// added only while its mark was on.
						selectionItemList.RemoveAt(selectionItemList.FindIndex(itemIndex => {
							return itemIndex == index;
						}));
					}
				}
			}
		}

		/// <summary>
		/// アバタータブ時の処理
		/// </summary>
		/// <param name="isOn">If set to <c>true</c> is on.</param>
		public void OnAvatarToggleValueChanged( bool isOn )
		{
			// Off events are ignored; switching tabs keeps the other tab's selections for
			// OnNextButtonClicked.
			if ( isOn )
			{
				isAvatar = true;
                loadIcon = Singleton<Game.Asset.IconLoader>.Instance.LoadAvatarPartsIcon;
				selectionItemList = selectionAvatarItemList;
				view.Refresh();
			}
		}

		/// <summary>
		/// 内装タブ時の処理
		/// </summary>
		/// <param name="isOn">If set to <c>true</c> is on.</param>
		public void OnRoomToggleValueChanged( bool isOn )
		{
			if ( isOn )
			{
				isAvatar = false;
                loadIcon = LoadRoomIcon;
				selectionItemList = selectionRoomItemList;
				view.Refresh();
			}
		}

        /// <summary>
        /// 部屋アイコンローダー
        /// </summary>
        /// <param name="image">Image.</param>
        /// <param name="id">Identifier.</param>
        private void LoadRoomIcon( UnityEngine.UI.RawImage image, int id )
        {
            // Fixes the third argument at -1 so the room loader fits the Action<RawImage, int>
            // used by loadIcon.
            Singleton<Game.Asset.IconLoader>.Instance.LoadRoomIcon(image, id, -1);
        }
        #endregion		
	}
}
