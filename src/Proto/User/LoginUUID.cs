using System;

/// <summary>
/// Unlike most responses, these fields sit at top level, not under data.
/// </summary>
[Serializable]
/// <summary>
/// ユーザ貸出ステータス
/// </summary>
public class ChangeUuidStatus : ErrorCode
{
    /// <summary>
    /// ユーザID
    /// </summary>
    public int     user_id;
    /// <summary>
    /// 会員ＩＤ
    /// </summary>
    public string   uuid;
}
