using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Core.PathCore;
using Proto.Interface;
using Proto.User;

namespace Proto.User
{
	[Serializable]
	public class BodyList : ErrorCode
	{
		/// <summary>
		/// アバターコード、アバターを表すデータコード
		/// </summary>
		[Serializable]
		public class Slot : SlotInterface, UnityEngine.ISerializationCallbackReceiver
		{
			/// <summary>
			/// Slotを参照するBodyのboardy_master.jsonの参照番号
			/// </summary>
			public int body_id;
			/// <summary>
			/// Slotの番号 1 から存在しないものは0
			/// </summary>
			public int slot_id;
			/// <summary>
			/// 文字列で使われる全AvatarCodeの配列に渡されるString配列
			/// </summary>
			public string[] avatar_code;

			/// <summary>
			/// ユーザーデータ受信時に確認するAvatarの内容触れたCoordのData
			/// </summary>
			public AvatarCode[] avatar_code_data;

			public string	modify_date;
			public string	status;

			public string name;
			public string	coord_url;

			public string GetName() { return name; }
			public string GetUrl() { return coord_url; }

			/// <summary>
			/// Runs after JsonUtility fills the slot. The string codes are parsed into
			/// avatar_code_data and avatar_code is set to null, so callers read avatar_code_data
			/// afterwards.
			/// </summary>
			public void OnAfterDeserialize()
			{
				// An empty array converts nothing and leaves avatar_code_data as deserialized.
				if(avatar_code.Length <= 0)
				{
					return;
				}
				avatar_code_data = AvatarCode.ConvertAvatarCodeArray(avatar_code);
				avatar_code = null;
			}
			/// <summary>
			/// No reverse conversion is done, so serializing writes avatar_code as it stands.
			/// </summary>
			public void OnBeforeSerialize(){}
		}

		/// <summary>
		/// 個別のBodyの情報のリストの内容
		/// </summary>
		[Serializable]
		public class List
		{
        	/// <summary>
        	/// ボディのマスタIDらしい
        	/// </summary>
        	public int	body_id;
        	/// <summary>
        	/// 経験値？ not in use
        	/// </summary>
        	public int	exp;
        	/// <summary>
        	/// ボディとの親密度？ not in use
        	/// </summary>
        	public int	intimacy;
        	/// <summary>
        	/// レベル？ not in use
        	/// </summary>
        	public int	lv;
        	/// <summary>
        	/// あー名前、ユーザーが登録する形式に戻る予定
        	/// </summary>
        	public string	name;
        	/// <summary>
        	/// 書いた日付
        	/// </summary>
        	public string	regist_date;
        	/// <summary>
        	/// ボディのステータス not in use
        	/// </summary>
        	public int	status;
        	/// <summary>
        	/// ユーザーID
        	/// </summary>
        	public int	user_id;
			/// <summary>
			/// 使用予定のRoomのID
			/// </summary>
			public int room_id;
        	/// <summary>
			/// 初期化フラグ？
        	/// </summary>
        	public bool	init_flag;
			/// <summary>
			/// アバターの表示形式になるだろう変数
			/// </summary>
        	public Slot[] slot;
		}

		/// <summary>
		/// 返却値として受け取る構造体
		/// </summary>
		[Serializable]
		public struct Data
		{
			/// <summary>
			/// 自分のBody情報のデータ
			/// </summary>
			public List[] list;
			/// <summary>
			/// これ使ってない処理じゃないの？ not in use
			/// </summary>
			public int status;
		}

		/// <summary>
		/// 返却値として受け取るデータ
		/// </summary>
		public Data data;

		/// <summary>
		/// 指定したボディのリストを取得
		/// </summary>
		public List GetBodyList(int id)
		{
			// Returns the first entry whose body_id matches, or null when none does.
			foreach(var list in data.list)
			{
				if(list.body_id == id)
				{
					return list;
				}
			}
			return null;
		}
	}
}
