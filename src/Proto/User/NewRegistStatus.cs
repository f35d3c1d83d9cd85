using System;

[Serializable]
/// <summary>
/// ログインステータス
/// </summary>
public class NewRegistStatus : ErrorCode
{
    /// <summary>
    /// Fields sit under data; as a struct it is never null.
    /// </summary>
    public Data data;

    [Serializable]
    public struct Data
    {
        /// <summary>
        ///　ユーザＩＤ
        /// </summary>
        public int     user_id;
        /// <summary>
        /// 会員ＩＤ
        /// </summary>
        public string   uuid;
    }
}
