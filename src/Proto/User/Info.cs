/*
 * News list response: each Info entry has a title, status, linked gacha id, priority, url,
 * category and read flag.
 */
using System;

[System.Serializable]
public class InfoData : ErrorCode
{
    public Data data;

    [System.Serializable]
    public class Info
    {
        public int              id;						// 識別ID
        public string           title;					// タイトル
        public byte				status;					// ステータス
        public int              gacha_id;				// ガチャのid
        public int              priority;               // 優先度順位
        public string           url;                    // ニュースのurl
        public int              category_id;            // ニュースのカテゴリ
        public int				readflag;				// 既読フラグ 1で既読 0で未読
    }

    [System.Serializable]
    public class Data
    {
        public Info[]		    info;
    }
}
