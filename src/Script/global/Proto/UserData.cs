/*
 * User response holding base account and stamina data, paid and free coin balances, level info,
 * bonus info and an icon image.
 */
using System;

[Serializable]
public class UserData : ErrorCode
{
    public const int NAME_LENGTH = 8; //ユーザーネームの文字列制限（変更があればサーバーも変更して下さい
    /// <summary>
    /// Length limit of 8, the same as NAME_LENGTH.
    /// </summary>
    public const int AILIANNAME_LENGTH = 8;

    [Serializable]
    public class UserBase
    {
        public int user_id;
        public string uuid;        // ユーザーID
        public string name;        // ユーザー名
        public string email;
        public int status;        // ユーザーの状態
        public string regist_date;    // ユーザーの登録日
        public string last_login_date;    // ユーザーの最終ログイン日
        public int main_body_id;    // メイン星人のID
        public int view_body_id;    // 表示用星人のID
        public int lv;            // レベル
        public int exp;            // 経験地
        public string profile;            // 自己紹介
        public int stamina;            // スタミナ
        public string max_stamina_date;        // スタミナ最大化制限日時
        public TimeSpan stamina_latestTime;
        public DateTime stamina_LatestDateTime;
        /// <summary>
        /// The field initializer sets this to 200 when nothing else assigns it.
        /// </summary>
        public int stamina_max = 200;
    }

    [Serializable]
    public class CoinData
    {
        public int user_id;
        public int paid_coin;
        public int free_coin;

        /// <summary>
        /// The total balance is paid plus free, so 100 paid and 50 free give 150.
        /// </summary>
        public int coin { get { return paid_coin + free_coin; } }
    }

    public UserBase userbase;
    public CoinData coindata;

    public LevelInfo level_info;
    public GetBonusData.Bonus_info[] bonus_info;

    public string iconimage;
}
