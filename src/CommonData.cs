/*
 * Defines shared response pieces and the ErrorCode base that every response class here derives
 * from. CommonData nests item shapes that several responses reuse: bonus entries, item details,
 * inventory counts and bought id pairs. ErrorCode gives each response a top-level status, compared
 * against its Code values, and a maintenance_text. It also has generic Decode and Encode helpers
 * built on Unity's JsonUtility. StatusCode, ResultCode and FlagCode each wrap a single integer
 * payload under data.
 */
using UnityEngine;

[System.Serializable]
public class CommonData
{
    /// <summary>
    /// 報酬アイテム
    /// </summary>
    [System.Serializable]
    public class BonusInfo
    {
        public int id;
        /// <summary>
        /// Sort key for bonus arrays: QuestClearData and QuestListData reorder their BonusInfo
        /// arrays by this enum's value, highest first.
        /// </summary>
        public ItemType item_type;
        public int item_id;
        public int count;
        public int sort_num;
        public int status;
        /// <summary>
        /// Full item record nested inside the bonus entry, next to the entry's own flat item
        /// fields.
        /// </summary>
        public ItemInfo item_info;
    }

    /// <summary>
    /// 報酬アイテム
    /// </summary>
    [System.Serializable]
    public class ItemInfo
    {
        public int id; //<ゆにークな識別番号	
        public ItemType item_type; // 1: ユーザー情報 2:家具 3:ボディーセット 4:着せ替え 5:称号 ... など
        public int item_id; //<アイテムの識別ＩＤ	
        public int category; //<カテゴリ ( 0:衣装 1:アクセ 2:顔 3:目 4:髪型 5:オプションメガネ 6:オプションぼうし 7:オプションマスク 8:フレーム・アイテム 9:カード色 10:カードイラスト 100:ログインのみ 100未満は明朝郎で購入可能 )
        public string name; //<アイテム名称		
        public int status; //<ステータス ( 1:有効 2:無効 )	
        public int count; //<個数				NULL
        public string shopimage; //</ショップ用画像パス		
        /// <summary>
        /// Inventory row for this item (row id and count), nested in the item record.
        /// </summary>
        public InventoryInfo inventory_info;
        public byte rare_flag;
        public Rarity rare;
    }

    [System.Serializable]
    public class InventoryInfo
    {
        public int id;
        public int count;
    }

    [System.Serializable]
    public class BuyIDs
    {
        public int item_id;
        public int id;
    }
}


[System.Serializable]
public class ErrorCode
{
    /// <summary>
    /// Top-level result of every response deriving from ErrorCode; compare it with Code values,
    /// where 0 is success and every listed failure is negative. QuestListManager treats only 0 as
    /// success.
    /// </summary>
    public int status;
    public string maintenance_text;
    public enum Code
    {
        Success                = 0x00,      // 処理成功
        Error                  = -1,        // エラー
        SessionError           = -2,        // セッションエラー
        CoinLackError          = -3,        // コイン不足エラー
        ParameterError         = -4,        // パラメーターエラー
        ParameterHashError     = -5,        // パラメーター署名不正エラー
        SessionTimeoutError    = -6,        // セッション時間オーバーエラー（12 時間）
        MasterGetError         = -7,        // マスターデータの取得エラー
        ExecutedError          = -8,        // 処理実行済エラー
        TimeOverError          = -9,        // 処理実行時間の期限切れ
        BadTextError           = -10,       // テキストＮＧエラー
        TwoTimesError          = -11,       // 二重処理検出エラー
        PermissionError        = -12,       // 利用権限エラー
        StaminaLackError       = -13,       // スタミナ不足エラー
        OneTimeTimeOutError    = -14,       // One Time Token エラー 2017/09/01追加
        Maintenance            = -101,      // メインテナンス中
        AccountWarning         = -103,      // アカウント警告中
        AccountBan             = -104,      // アカウント停止中
        ClientVersionError     = -201,      // クライアントバージョンが古い
        AssetVersionError      = -202,      // アセットパック古い
        PurchaseLimitError     = -301,      // アイテム購入上限保有
        PurchaseLimitError2    = -302,      // アイテム購入上限保有(エラー)
        DuplicateError         = -401,      // ニックネームかぶりエラー
        DuplicateEmailError    = -501,      // メールアドレス重複エラー
        AlreadyCare_Error      = -1001,     // 既にフレンド登録済みエラー

    };

    /// <summary>
    /// Parses JSON into T with JsonUtility. Any exception thrown while parsing is swallowed and
    /// null is returned, so callers must null-check. T must derive from ErrorCode, so status is
    /// there whenever parsing succeeds.
    /// </summary>
    public static T Decode<T>(string instr)
        where T : ErrorCode
    {
        T msg = null;
        try
        {
            msg = JsonUtility.FromJson<T>(instr);
        }
        catch (System.Exception)
        {

        }
        return msg;
    }

    /// <summary>
    /// Serializes indata to JSON with JsonUtility; on any exception the result is string.Empty
    /// rather than a throw.
    /// </summary>
    public static string Encode<T>(T indata)
        where T : ErrorCode
    {
        string jsm = string.Empty;
        try
        {
            jsm = JsonUtility.ToJson(indata);
        }
        catch (System.Exception)
        {

        }
        return jsm;
    }
}



[System.Serializable]
public class StatusCode:ErrorCode
{
    public Data data;

    [System.Serializable]
    public class Data
    {
        /// <summary>
        /// Payload status, separate from the inherited top-level status that carries the Code
        /// result.
        /// </summary>
        public int status;
    }
}
[System.Serializable]
public class ResultCode : ErrorCode
{
    public Data data;

    [System.Serializable]
    public class Data
    {
        public int result;
    }
}

[System.Serializable]
public class FlagCode : ErrorCode
{
    public Data data;

    [System.Serializable]
    public class Data
    {
        public int flag;
    }
}
