/*
 * Login response giving a session key and a byte-backed UserStatus, plus an OS enum declared
 * alongside.
 */
using System;

/// <summary>
/// ログインステータス
/// </summary>
[Serializable]
public class LoginStatus:ErrorCode
{
    public Data data;

    [Serializable]
    public struct Data
    {
        /// <summary>
        ///　セッションキー
        /// </summary>
        public string session_key;
        /// <summary>
        /// ユーザーステータス
        /// </summary>
        public UserStatus userstatus;
    }

    public enum OS
    {
        None,
        iOS,
        Android,
    }

    /// <summary>
    /// Backed by byte; None is 0, so a missing value reads as None.
    /// </summary>
    public enum UserStatus:byte
    {
        None,
        Normal,
        Ban,
        Withdrawal,
        Pause,
    }
}
