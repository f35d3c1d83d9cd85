/*
 * Present box responses. PresentboxData pages through present entries, each naming an item by
 * type, id and count, with string dates and an optional sender and message. PresentboxReceiveData
 * reports the result of acting on one present.
 */
using System;
using UnityEngine;



/// <summary>
/// プレゼントボックス
/// </summary>
public class PresentboxData : ErrorCode
{
    public Data data;

    [System.Serializable]
    public class Present
    {
        public int              id;
        public int              user_id;
        public ItemType         item_type;
        public int              item_id;
        public int              count;
        public byte             present_kind;
        public byte             status;
        public string           regist_date;
        public string           recipt_date;
        public string           limit_date          ; 
        public int              from_user_id		;  
        public string           message				;                      
        /// <summary>
        /// Item details, typed as an avatar master entry.
        /// </summary>
        public Master.Avatar.AvatarIndex.Avatar item_info;
    }

    /// <summary>
    /// リスト
    /// </summary>
    [Serializable]
    public class Data
    {
        public Present[] list;          //!< 一覧
        /// <summary>
        /// Byte paging marker, as in the other paged list responses.
        /// </summary>
        public byte next_page;          //!< 次のページ
    }
}

/// <summary>
/// プレゼントボックスデータ
/// </summary>
public class PresentboxReceiveData : ErrorCode
{
    public Data data;
    [Serializable]
    public class Data
    {
        public int status; // 処理されたstatus ( 2:受領 3:破棄 ) 
        public LevelInfo level_info;  // awardの場合はLvUp情報、メールの場合はfalse
    }
}
