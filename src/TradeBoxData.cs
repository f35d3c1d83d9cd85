/*
 * Mail and trade list responses. MailboxData pages through mail entries with sender and recipient
 * details, a read flag and a MailType. TradeBoxData pages through trade proposals, each listing
 * the items sent and offered back as SendItem rows. Each proposal derives a TradeState from its
 * numeric status and which side the current user is on.
 */
using System;

[Serializable]
/// <summary>
/// トレード格納庫
/// </summary>
public class MailboxData : ErrorCode
{
    public Data data;

    /// <summary>
    /// メール情報
    /// </summary>
    [System.Serializable]
    public class Mail
    {
        public int id;
        public int user_id;
        public int to_user_id;
        public string title;
        public string text;
        public string regist_date;
        public byte status;
        public int body_id;
        public string iconimage;
        public string name;
        public string to_user_name;
        public int lv;
        public int reply_id; //返信用 void:0
        public byte read_flag;  // 0:とき1:読んだ
        public MailType type;
    }

    /// <summary>
    /// リスト情報
    /// </summary>
    [Serializable]
    public class Data
    {
        public Mail[] list;         //!< 一覧
        public byte next_page;      //!< 次のページ
        public int count;           //!< item_id個数
        public string to_user_name;
    }
}
/// <summary>
/// トレード格納庫
/// </summary>
[Serializable]
public class TradeBoxData : ErrorCode
{
    public Data data;


    /// <summary>
    /// One item in a trade, given by item type and inventory id, with full item details in
    /// item_info.
    /// </summary>
    [System.Serializable]

    public class SendItem
    {
        public int id;//<シリアル
        public int simple_exchange_request_id;
        public ItemType item_type;
        public int item_inventory_id;
        public int item_id;
        public CommonData.ItemInfo item_info;
    }


    [Serializable]
    /// <summary>
    /// トレードアイテム情報
    /// </summary>
    public class TradeItem
    {
        public int          simple_exchange_request_id; 
        public int          user_id;    // ユーザーＩＤ
        public int          to_user_id; // 相手のＩＤ
        public int          status;     // ステータス 1:提案中 2:提案承認完了 3:交換完了 4:提案拒否
        public string       regist_date;// ステータス変更日時 日時が変わった場合自動更新
        public string       modify_date;// 更新日
        public string       message;    // トレード相手へのメッセージ
        public SendItem[]   send_item_list;  // SimpleExchangeItemInventoryモデルデータ配列
        public SendItem[]   response_item_list; // SimpleExchangeItemInventoryモデルデータ配列

        public string	            iconimage;//!<  アイコン
        public string	            name;//!<  ユーザー名
        public int		           lv;//!<  レベル
        public int mail_id;

        public TradeState state
        {
            get
            {
                // Reads the logged-in user's id from GameManager each time, so the result depends
                // on who is viewing the trade.
                var userId = GameSystem.GameManager.Instance.userData.userbase.user_id;
                // isRequest is true when the current user is the trade's to_user_id, the receiving
                // side.
                var isRequest = userId == to_user_id;
                switch (status)
                {
                    // Status 1: the receiver must reply and the sender waits. Example: user 10
                    // proposes to user 20, so 20 sees DoReply and 10 sees WaitReply.
                    case 1: return isRequest ? TradeState.DoReply : TradeState.WaitReply;
                    // Status 2: the receiver waits and the sender must approve. Status 3, 4 and
                    // any other value give None.
                    case 2: return isRequest ? TradeState.WaitApproval : TradeState.DoApproval;
                    default: return TradeState.None;   
                }
            }
        }


        public enum TradeState
        {
            WaitReply,
            DoReply   ,
            WaitApproval,
            DoApproval,
            None,         
        }
       }

    /// <summary>
    /// 一覧情報
    /// </summary>
    [Serializable]
    public class Data
    {
        public TradeItem[] list;         //!< 一覧
        public byte next_page;      //!< 次のページ
    }
}
