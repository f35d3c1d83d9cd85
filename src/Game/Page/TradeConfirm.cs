/*
 * Final step of a trade: lists the chosen items and sends either a new request to a user or a
 * reply to an existing request. The mode follows the param table: a USER_ID key means a new
 * request, and otherwise REQUEST_ID is read for a reply. The item list stored by TradeSelect under
 * KEY_SELECTION_ITEM_LIST is read into the ListView and removed from the table. After a successful
 * call, inventories are refetched, an OK dialog is shown, and closing it sets TRADE_RESULT and
 * hides the page; TradeSelect and PostTradeDetail check that key in OnStateBack.
 */
namespace Game.Page
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using UniRx.Triggers;
	using GameSystem.UI;
	using GameSystem.Window;
	using GameSystem.NetWork;
	using GameSystem.Pattern;
	using GameSystem;
	using GameSystem.Scene;

	public class TradeConfirm : Game.Page.PageBehaviour, ListView.IItemListView
    {
        #region Parameter.

        /// <summary>
        /// One selected item as TradeSelect builds it: id is the master id (avatar_id or
        /// furniture_id) and uniq_id is the owned inventory_id.
        /// </summary>
        public class TradeItemData
        {
            public int id;
            public int uniq_id;
            public ItemType type = ItemType.Avatar;
        }

        #endregion

        #region Game objects.
        /// <summary>
        /// Page内ListView
        /// </summary>
		[SerializeField] private ListView view = null;

		/// <summary>
		/// ListViewのPrefab
		/// </summary>
		[SerializeField] private ListViewItem itemObj = null;

        /// <summary>
        /// Label of the send button: application for a new request, reply for a reply.
        /// </summary>
        [SerializeField] private Text buttonText = null;

        /// <summary>
        /// Message box, used only for new requests: it is hidden in reply mode and capped by
        /// OnMessageChanged.
        /// </summary>
        [SerializeField] private InputField input = null;

        /// <summary>
        /// Rarity frame sprites indexed by the master rare value; a null entry means the row shows
        /// no frame.
        /// </summary>
        [SerializeField] private Sprite[] rareIcons;

        #endregion

        #region Private members.

        public static readonly string KEY_SELECTION_ITEM_LIST = "KEY_SELECTION_ITEM_LIST";
        public static readonly string USER_ID = "USER_ID";
        public static readonly string REQUEST_ID = "REQUEST_ID";
        public static readonly string TRADE_RESULT = "TRADE_RESULT";

        /// <summary>
        /// Holds the target user id for a new request, or the simple_exchange_request_id when
        /// replying.
        /// </summary>
        private int id;
        private bool isReply;

        private List<TradeItemData> list = new List<TradeItemData>();

        /// <summary>
        /// Cap in characters for the request message; for example, a 130-character paste is cut to
        /// its first 120.
        /// </summary>
        public static readonly int MESSAGE_MAX_CHAR = 120;

        #endregion
        /// <summary>
        /// Use this for initialization
        /// </summary>
        private void Awake()
		{
			base.Awake();

			// REQUEST_ID is read unchecked in the else branch, so the caller must store one of the
			// two keys.
			if ( DontDestroyClass.ParamTable(this).ContainsKey(USER_ID) )
			{
				id = DontDestroyClass.ParamTable<int>(this, USER_ID);
				isReply = false;
				buttonText.text = "申請";
			}
			else
			{
				id = DontDestroyClass.ParamTable<int>(this, REQUEST_ID);
                isReply = true;
				buttonText.text = "返信";

                // 返信は申請文いらない
				input.gameObject.SetActive(false);
			}

			// 交換するアイテム
			list = DontDestroyClass.ParamTable<List<TradeItemData>>(this, KEY_SELECTION_ITEM_LIST);
			// The entry is taken out of the table once read; the list field keeps its own
			// reference for the ListView and for sending.
			DontDestroyClass.ParamTable(this).Remove(KEY_SELECTION_ITEM_LIST);

			// ListView初期化
			view.Init(this, this.itemObj.gameObject);
		}

		#region ListView.

		/// <summary>
		/// ListView更新
		/// </summary>
		/// <param name="index">Index.</param>
		/// <param name="itemType">Item type.</param>
		/// <param name="obj">Object.</param>
		public void OnUpdateItem( int index, int itemType, GameObject obj )
		{
			// ListView may call this with a recycled or empty object; rows without a ListViewItem
			// are skipped with no change.
			if ( obj == null )
			{
				return;
			}
			ListViewItem item = obj.GetComponent<ListViewItem>();
			if ( item == null )
			{
				return;
			}

            // Stays 0 only if the master rare is 0; every non-avatar type is looked up in the
            // furniture master.
            int rareType = 0;
            var data = list[index];
            // 交換したアイテムパラメーターセット
            if ( data.type == ItemType.Avatar )
            {
                // Looked up by the master id, not by uniq_id; the master's name fills the row text
                // and its id picks the icon.
                var master = Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[list[index].id];
                rareType = (int)master.rare;
                item.body = master.name;
                // 商品アイコン
                Singleton<Game.Asset.IconLoader>.Instance.LoadAvatarPartsIcon(item.image, master.id);
            }
            else
            {
                var master = Singleton<Master.Room.FurnitureShopIndexMasterData>.Instance[list[index].id];
                rareType = (int)master.rare;
                item.body = master.name;
                // 商品アイコン
                Singleton<Game.Asset.IconLoader>.Instance.LoadRoomIcon(item.image, master.id, -1);
            }

            // Same frame rule as the trade detail page: the sprite comes from rareIcons[rareType],
            // or the frame object is destroyed when that entry is null; rareType must be a valid
            // index into rareIcons.
            var icons = item.image.GetComponentInChildren<Image>();

            // レア度
            if (rareIcons[rareType] != null)
            {
                // レア度の枠
                icons.sprite = rareIcons[rareType];
            }
            else
            {
                // 　アバター以外は枠外す
                GameObject.Destroy(icons.gameObject);
            }
		}

		/// <summary>
		/// ListView情報取得
		/// </summary>
		/// <returns>The item count.</returns>
		public int GetItemCount()
		{
			if ( list == null )
			{
				return 0;
			}
			return list.Count;
		}

		/// <summary>
		/// ListView情報取得
		/// </summary>
		/// <returns>The item type.</returns>
		/// <param name="index">Index.</param>
		public int GetItemType( int index )
		{
			// Every row uses the Text layout, whatever the item type.
			return (int)ListView.ListViewType.Text;
		}

        #endregion

        /// <summary>
        /// 交換申請メッセージ用コールバック
        /// </summary>
        public void OnMessageChanged()
        {
            if (input.text.Length > MESSAGE_MAX_CHAR)
            {
                // Trimming inside the change callback keeps the field at the cap; the setter
                // re-fires the callback, and by then the length is already under the limit.
                input.text = input.text.Substring(0, MESSAGE_MAX_CHAR);
            }
        }

		/// <summary>
		/// [Send]タップ時
		/// </summary>
		public void OnSendButtonClicked()
        {
			// For a new request, newlines are removed only for the emptiness check. "\n\n" counts
			// as empty and shows a dialog, but a message that passes is sent from input.text with
			// its newlines.
			if ( !isReply )
			{
                var message = input.text.Replace("\n", string.Empty);
				// 申請
				if ( string.IsNullOrEmpty(message) || message.IsNullorSpace() )
				{
					SingletonMonoBehaviour<PopupManager>.Instance.OpenOKDialogBox("メッセージが入力されていません。");
				}
				else
				{
					WWWForm form = new WWWForm();
					form.AddField("to_user_id", id);
					form.AddField("message", input.text);
					// item_list is the string built by ToString, so the list must hold at least
					// one item.
					form.AddField("item_list", ToString(list));
                    Network.Apis.WebRequest<StatusCode>("simpleexchange/request.json", form, delegate( StatusCode data ) {
                        if ( data != null && data.data.status == (int)Define.ReturnValue.SUCCESS )
                        {
                            StartCoroutine(UpdateInventory(data, "トレードを申請しました。"));
                        }
                    }, true, false);
				}
			}
			else
            {
				// 返信
				WWWForm form = new WWWForm();
				// A reply sends only the request id and the items; no message field is added.
				form.AddField("simple_exchange_request_id", id);
				form.AddField("item_list", ToString(list));
                Network.Apis.WebRequest<StatusCode>("simpleexchange/response.json", form, delegate( StatusCode data ) {
                    if ( data != null && data.data.status == (int)Define.ReturnValue.SUCCESS )
                    {
                        StartCoroutine(UpdateInventory(data, "返信しました。"));
                    }
                }, true, true);
			}
        }

        /// <summary>
        /// [Close]タップ時
        /// </summary>
        public void OnCloseClicked()
		{
			Hide();
        }

        #region Subroutines.

        /// <summary>
        /// サーバーへ送る形式に変換
        /// </summary>
        /// <returns>The string.</returns>
        /// <param name="list">List.</param>
        private static string ToString( List<TradeItemData> list )
		{
			// Builds "type-uniq_id-id" for each item in list order, joined by commas, with the
			// enum's integer as type. Items (Avatar, 12, 3) and (Room, 40, 7) give
			// "A-12-3,R-40-7", where A and R are those integers. The final Substring drops the
			// trailing comma, so the list must not be empty; TradeSelect only comes here with 1 to
			// 5 items.
			string ret = string.Empty;
			foreach ( var item in list )
			{
				ret += string.Format("{0}-{1}-{2},", (int)item.type, item.uniq_id, item.id);
			}
			return ret.Substring(0, ret.Length - 1);
		}

        /// <summary>
        /// 更新
        /// </summary>
        /// <returns>The inventory.</returns>
        /// <param name="data">Data.</param>
        /// <param name="text">Text.</param>
        private IEnumerator UpdateInventory( StatusCode data, string text)
        {
            // Starts the four inventory refreshes and waits while HttpManager is busy, so the OK
            // dialog appears only once they have stopped.
            Loading.StartLoading();

            // インベントリ更新
            // 送ったアイテムに変化があるので、順次リクエストする
            Singleton<Game.Avatar.Coorde.CoordeModel>.Instance.UpdateAvatarLists();
            Singleton<Game.Avatar.Coorde.CoordeModel>.Instance.UpdateBodyList();
            Singleton<Game.Room.RoomServerDataModel>.Instance.RequestFurnitureList();
            Singleton<Game.Room.RoomServerDataModel>.Instance.RequestRoomList();
            yield return new WaitWhile(() => SingletonMonoBehaviour<HttpManager>.Instance.isBusy);

            Loading.EndLoading();
            // モーダルなので操作はさせない
            SingletonMonoBehaviour<PopupManager>.Instance.OpenOKDialogBox(text, () => {
                // The flag set here is what TradeSelect.OnStateBack looks for to forward the
                // result and close itself.
                DontDestroyClass.ParamTable(this, TRADE_RESULT, true);
                Hide();
            });
        }

		#endregion
	}
}
