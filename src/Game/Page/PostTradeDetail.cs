/*
 * Shows one trade request from the trade box, with its message, the other user's avatar icon and
 * both item rows, and sets the two buttons by the request's state. Awake reads the PostTrade page
 * and the TradeBoxData.TradeItem from DontDestroyClass.ParamTable, so the caller must store both
 * first. Confirm either hands the request id to TradeSelect to reply, or posts
 * simpleexchange/change.json to approve. Cancel asks first and then posts
 * simpleexchange/cancel.json. After a successful call, or a TRADE_RESULT passed back from the
 * reply flow, the PostTrade list is refreshed and the page hides.
 */
namespace Game.Page
{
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
    using Master.Room;

    public class PostTradeDetail : Game.Page.PageBehaviour
	{
        /// <summary>
        /// Param key under which the opening page stores the TradeBoxData.TradeItem to show; Awake
        /// reads it, so it must be set before this page is created.
        /// </summary>
        public static string TRADE_REQUEST_ITEM = "TRADE_REQUEST_ITEM";

        #region Game objects.

        /// <summary>
        /// プロフィールIcon
        /// </summary>
        [SerializeField] private RawImage m_ProfileIcon = null;

        /// <summary>
        /// 申請文章
        /// </summary>
        [SerializeField] private Text m_Message = null;

        /// <summary>
        /// 承認CheckBox
        /// </summary>
        [SerializeField] private Button m_Button = null;
        [SerializeField] private Button m_ButtonCancel = null;

        /// <summary>
        /// 欲しい物Icon
        /// </summary>
        [SerializeField] private RawImage[] m_SendItemIcons = null;

        /// <summary>
        /// 代わりに受け取る物Icon
        /// </summary>
        [SerializeField] private RawImage[] m_RecvItemIcons = null;

        /// <summary>
        /// レアアイコン
        /// </summary>
        [SerializeField] private Sprite[] rareIcons = null;

        /// <summary>
        /// Tint that Awake applies to the confirm button's Image whenever the button ends up
        /// non-interactable.
        /// </summary>
        [SerializeField] private Color m_ButtonDisableChangeColor = new Color32(160, 160, 160, 255);
        #endregion

        /// <summary>
        /// The trade list page that opened this one; RefleshContent is called on it before hiding,
        /// so the list matches the server after a change.
        /// </summary>
        private PostTrade m_PostTrade = null;

        /// <summary>
        /// The request being shown: its state picks button labels and actions, and its
        /// simple_exchange_request_id is the key sent on every server call.
        /// </summary>
        private TradeBoxData.TradeItem m_Data = null;

        /// <summary>
        /// Use this for initialization
        /// </summary>
        private void Awake()
		{
			base.Awake();

			// Both reads expect the keys to be present, because every later step uses m_PostTrade
			// and m_Data without a null check.
			m_PostTrade = DontDestroyClass.ParamTable<PostTrade>(this, PostTrade.POST_TRADE);
            m_Data = DontDestroyClass.ParamTable<TradeBoxData.TradeItem>(this, TRADE_REQUEST_ITEM);

            m_Message.text = m_Data.message;
            Singleton<Game.Asset.IconLoader>.Instance.LoadAvatarIcon(m_ProfileIcon, m_Data.iconimage);

            // 承認
            var buttonText = m_Button.GetComponentInChildren<Text>();
            var cancelText = m_ButtonCancel.GetComponentInChildren<Text>();
            // A state outside these four cases leaves the button labels and interactable flag as
            // the prefab set them.
            switch ( m_Data.state )
            {
            case TradeBoxData.TradeItem.TradeState.DoApproval:
                m_Button.interactable = true;
                buttonText.text = "承認";
                cancelText.text = "拒否";
                break;

            case TradeBoxData.TradeItem.TradeState.DoReply:
                m_Button.interactable = true;
                buttonText.text = "返信";
                cancelText.text = "拒否";
                break;

            case TradeBoxData.TradeItem.TradeState.WaitApproval:
                m_Button.interactable = false;
                buttonText.text = "承認待ち";
                cancelText.text = "取り下げ";
                break;

            case TradeBoxData.TradeItem.TradeState.WaitReply:
                m_Button.interactable = false;
                buttonText.text = "返信待ち";
                cancelText.text = "取り下げ";
                break;
            }
            // Checked after the switch, so it covers both Wait states and a button already
            // disabled in the prefab; the first Image found on the button or below it gets the
            // tint.
            if ( ! m_Button.IsInteractable() )
            {
                m_Button.GetComponentInChildren<Image>().color = m_ButtonDisableChangeColor;
            }

            // Matching the request's user_id against the logged-in user decides the side: for the
            // own user the send list fills m_SendItemIcons, and for anyone else the two lists swap
            // rows.
            if ( m_Data.user_id == GameManager.Instance.userData.userbase.user_id )
            {
                // 自分なら
                UpdateIcons(m_SendItemIcons, m_Data.send_item_list);
                UpdateIcons(m_RecvItemIcons, m_Data.response_item_list);
            }
            else
            {
                // 相手なら逆
                UpdateIcons(m_SendItemIcons, m_Data.response_item_list);
                UpdateIcons(m_RecvItemIcons, m_Data.send_item_list);
            }

            List<int> mail_ids = new List<int>();
            mail_ids.Add(m_Data.mail_id);
        }

        /// <summary>
        /// アイテムアイコンの更新
        /// </summary>
        private void UpdateIcons( RawImage[] images, TradeBoxData.SendItem[] list )
        {
            // Fills slots by index: with 5 slots and 2 items, slots 0 and 1 load icons and slots 2
            // to 4 are deactivated; list entries beyond the slot count are not shown.
            for (int i = 0; i < images.Length; ++i )
            {
                if ( i < list.Length )
                {
                    var item = list[i];
                    // Item types other than Avatar and Room load no icon, but still go through the
                    // rarity frame step below.
                    switch ( item.item_type )
                    {
                    case ItemType.Avatar:
                        Singleton<Game.Asset.IconLoader>.Instance.LoadAvatarPartsIcon(images[i], item.item_id);
                        break;
                    case ItemType.Room:
                        Singleton<Game.Asset.IconLoader>.Instance.LoadRoomIcon(images[i], item.item_id, -1);
                        break;
                    }

                    // The first Image under the RawImage is the frame. Its sprite comes from
                    // rareIcons indexed by the item's rare value, and a null entry there destroys
                    // the frame object instead; the rare value must be a valid index into
                    // rareIcons.
                    var icons = images[i].GetComponentInChildren<Image>();

                    // レア度
                    if ( rareIcons[(int)item.item_info.rare] != null )
                    {
                        // レア度の枠
                        icons.sprite = rareIcons[(int)item.item_info.rare];
                    }
                    else
                    {
                        // 　アバター以外は枠外す
                        GameObject.Destroy(icons.gameObject);
                    }
                }
                else
                {
                    // 未使用
                    images[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// [SendItemIcons]タップ時
        /// </summary>
        public void OnClickSendItem( int index )
        {
            // The index comes from the slot's click hookup and is applied straight to
            // send_item_list, so it must be below that list's length.
            CommonClickItem(m_Data.send_item_list[index]);
        }

        /// <summary>
        /// [RecvItemIcons]タップ時
        /// </summary>
        public void OnClickRecvItem( int index )
        {
            CommonClickItem(m_Data.response_item_list[index]);
        }

        /// <summary>
        /// Packs the tapped item into an ItemDetail.ItemInfo with the wish, same and lock flags
        /// off, dist_flag 100 for avatars and 101 otherwise, stores it under "ITEM_INFO" and opens
        /// ItemDetail on top of this page.
        /// </summary>
        private void CommonClickItem( TradeBoxData.SendItem item )
        {
            var info = new ItemDetail.ItemInfo();
            info.type = item.item_type;
            info.id = item.id;
            info.item_id = item.item_id;
            info.wishActive = false;
            info.sameActive = false;
            info.m_lock = false;
            info.mItemData = null;
            info.dist_flag = item.item_type == ItemType.Avatar ? 100 : 101;
            info.gacha_name = string.Empty;
            DontDestroyClass.ParamTable(this, "ITEM_INFO", info);
            GotoNext("ItemDetail", false);
        }

        #region Other events.

        /// <summary>
        /// [Confirm]タップ時
        /// </summary>
        public void OnClickTradeButton()
        {
            // Only DoReply and DoApproval act here; the Wait states reach this only if the button
            // is somehow clicked while disabled, and any other state falls through doing nothing.
            switch ( m_Data.state )
            {
            case TradeBoxData.TradeItem.TradeState.DoReply:
                // 返信ページ
                DontDestroyClass.ParamTable(this, TradeConfirm.REQUEST_ID, m_Data.simple_exchange_request_id);
                // With REQUEST_ID set and no USER_ID key, TradeSelect and then TradeConfirm start
                // in reply mode for this request.
                GotoNext("TradeSelect", false);
                break;
            case TradeBoxData.TradeItem.TradeState.DoApproval:
                {
                    // 承認
                    WWWForm form = new WWWForm();
                    form.AddField("simple_exchange_request_id", m_Data.simple_exchange_request_id);
                    // A null response or a status other than SUCCESS ends in the callback with
                    // nothing done, and the page stays open.
                    Network.Apis.WebRequest<StatusCode>("simpleexchange/change.json", form, delegate( StatusCode data ) {
                        if ( data != null && data.data.status == (int)Define.ReturnValue.SUCCESS )
                        {
                            StartCoroutine(UpdateInventory(data, "トレードを承認しました。"));
                        }
                    }, true, true);
                }
                break;
            }
        }

        /// <summary>
        /// [Reject]タップ時
        /// </summary>
        public void OnClickCancelButton()
        {
            var canceltext = m_ButtonCancel.GetComponentInChildren<Text>();
            // The prompt reuses the cancel label set in Awake, so it asks to reject or to withdraw
            // to match the state; only the Yes callback posts cancel.json, and No closes the
            // dialog with no action.
            SingletonMonoBehaviour<PopupManager>.Instance.OpenYesNoDialogBox(string.Format("トレードを{0}しますか？", canceltext.text),
                () => {
                    WWWForm form = new WWWForm();
                    form.AddField("simple_exchange_request_id", m_Data.simple_exchange_request_id);
                    Network.Apis.WebRequest<StatusCode>("simpleexchange/cancel.json", form, delegate( StatusCode data ) {
                        if ( data != null && data.data.status == (int)Define.ReturnValue.SUCCESS )
                        {
                            // canceltext was captured when the dialog opened, so the result
                            // message uses the same verb as the question.
                            StartCoroutine(UpdateInventory(data, string.Format("{0}しました", canceltext.text)));
                        }
                    }, true, true);
                },
                () => {

                }
            );
        }

        /// <summary>
        /// Starts all four inventory refreshes, then waits while HttpManager reports busy, with the
        /// loading overlay shown during the wait. The list refresh and Hide run only when the user
        /// dismisses the OK dialog.
        /// </summary>
        private IEnumerator UpdateInventory( StatusCode data, string text )
        {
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
                m_PostTrade.RefleshContent();
                Hide();
            });
        }

        /// <summary>
        /// [Close]タップ時
        /// </summary>
        public void OnClickClose()
		{
			// Closes without refreshing the trade list, because nothing has changed on the server.
			base.Hide();
		}

		/// <summary>
		/// Raises the state back event.
		/// </summary>
		public override void OnStateBack()
        {
            base.OnStateBack();

            // From后面的接收处理
            if (scene.param.ContainsKey(TradeConfirm.TRADE_RESULT))
            {
                // TRADE_RESULT reaches this scene's params through TradeSelect.OnStateBack, which
                // copies it from TradeConfirm on the way back.
                m_PostTrade.RefleshContent();
                Hide();
            }
        }

        #endregion
    }
}
