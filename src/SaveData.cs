/*
 * Player data kept on the device, stored as JSON through JsonUtility. Read returns a new default
 * object when the file does not exist and otherwise parses the file. Write overwrites the file
 * with the current fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 端末内のセーブデータ.
/// </summary>
[Serializable]
public class SaveData
{
	public string uuid;
	public string Regular_uuid;
	public int user_id;
	public string token;
	public int bgm_volume = 100;
	public int se_volume = 100;
	// 既読のお知らせ
	public List<int> mInfoCache = new List<int>();
	public QuestListData.Quest tutorial_quest;
	// 占い
	public string uranai_date;
	public FortuneData uranai_data;

	// 通知から受け取ったパラメータ (保存しない)
	[NonSerialized]
	public PushControl.tPushCallbackParam m_CallbackParam;

	/// <summary>
	/// 初回登録を終えているか.
	/// </summary>
	public bool isFirstLogin
	{
		// Any non-empty Regular_uuid counts as having registered.
		get { return !string.IsNullOrEmpty(Regular_uuid); }
	}

	public static SaveData Read(string path)
	{
		if (!System.IO.File.Exists(path))
		{
			// A missing file gives default values, such as both volumes at 100.
			return new SaveData();
		}
		return JsonUtility.FromJson<SaveData>(System.IO.File.ReadAllText(path));
	}

	public static void Write(string path, SaveData data)
	{
		// The NonSerialized callback field is not written to the file.
		System.IO.File.WriteAllText(path, JsonUtility.ToJson(data));
	}
}
