/*
 * Serializable response shapes for the avatar bag endpoints, each extending ErrorCode: a plain
 * list, a plural-code list reusing the same entry type, and a paged wish list. Inventory entries
 * also serve selection views and the icon loader, and group copies of one avatar through
 * m_SameItem, which the serializer skips, so the counts derived from it stay zero until other code
 * fills that list.
 */
using System;
using System.Collections.Generic;
using GameSystem.UI;
using Game.Asset;
using Master.Avatar;

namespace Proto.AvatarBag
{
	/// <summary>
	/// アバターバッグの情報取得用
	/// </summary>
	[Serializable]
	public class List : ErrorCode
	{
		/// <summary>
		/// 返却値として受け取るデータ
		/// </summary>
		public Data data;

		/// <summary>
		/// 所有アバターを取得するための形式
		/// </summary>
		[Serializable]
		public class AvatarInventory : ItemSelectionViewItem.IItem, Game.Asset.IconLoader.IIconLoaderItem
		{
			/// <summary>
			/// Inventory自体のID
			/// </summary>
			public int	id;
			public int	status;
			public int	user_id;
			public int	avatar_id;
			public int	dist_flag;
			/// <summary>
			/// Trueなら自分が使っている
			/// </summary>
			public bool use_flag;
			public int	body_id;
			public int	public_flag;
			/// <summary>
			/// 新規フラグ 旧status
			/// </summary>
			public int	new_flag;
			/// <summary>
			/// ロックフラグ
			/// </summary>
			public int	lock_flag;
			public int	gacha_id;
			public int	inventory_id;
			public string	gacha_name;

			/// <summary>
			/// 同リストにあるものは全部記録する
			/// </summary>
			[NonSerialized]
			public List<AvatarInventory> m_SameItem = new List<AvatarInventory>();

			/// <summary>
			/// 支給数の確認用
			/// </summary>
			public bool m_NumSizeCheck;
			/// <summary>
			/// 「使う」ボタンの表示に使用
			/// </summary>
			public bool view_use_flag;

			/// <summary>
			/// クラスアバターが保持しているアイコンのデータ
			/// </summary>
			public UnityEngine.Texture2D icon;
			/// <summary>
			/// アイコンテクスチャゲッターセッター
			/// </summary>
			public UnityEngine.Texture2D iconTexture { get { return icon; } set { icon = value; } }

			/// <summary>
			/// アバターが所持しているIconを取得する処理
			/// </summary>
			public UnityEngine.Texture2D GetIcon()
			{
				// Same texture as iconTexture, which reads and writes this field.
				return icon;
			}

			/// <summary>
			/// 同一アイテムの保有数を取得
			/// </summary>
			public int GetMaxItem()
			{
				// Size of the group, capped at 99: 120 copies report 99.
				return (m_SameItem.Count < 99)? m_SameItem.Count : 99;
			}

			/// <summary>
			/// 使わせる予定の個数取得
			/// </summary>
			public int GetNouseItem()
			{
				// Counts group members not in use, stopping at 99 even when more remain.
				int count = 0;
				foreach( var data in m_SameItem )
				{
					if( !data.use_flag )
					{
						if( count < 99 )
						{
							++count;
						}
					}
				}
				return count;
			}

			/// <summary>
			/// 未使用の同一アイテム出用の初期状態の取得
			/// </summary>
			public AvatarInventory GetNouseItemData()
			{
				// Returns the first unused member in list order, or null when every member is in
				// use or the group is empty.
				foreach( var data in m_SameItem )
				{
					if( !data.use_flag )
					{
						return data;
					}
				}
				return null;
			}

			/// <summary>
			/// 使用中の同一アイテムに引数で指定したIDのものがあれば真を返す
			/// </summary>
			public bool MyUseItem( int id )
			{
				// 複数取った時のIDを使用しなければならないので、先に１こ目に取得したIDを保持してないといけない
				foreach( var data in m_SameItem )
				{
					// True only for an in-use member whose id matches; an unused member with the
					// same id does not count.
					if( data.use_flag )
					{
						if( data.id == id )
						{
							return true;
						}
					}
				}
				return false;
			}

			public string GetText()
			{
				var idxmgr = AvatarIndexMasterData.Instance;
				// Display text is the master-data name for avatar_id, looked up through
				// AvatarIndexMasterData.
				return idxmgr[avatar_id].name;
			}

			/// <summary>
			/// Selection views treat an entry as enabled exactly when it is in use.
			/// </summary>
			public bool IsEnable { get { return use_flag; } }
			
			public bool IsSelected
			{
				get { return false; }
			}

			public int ColorIndex { get; set; }

			public bool LoadRequestFlag { get; set; }

			public string GetInfo()
			{
				return null;
			}

			/// <summary>
			/// 渡された引数に自分の構造体のデータをコピーして代入
			/// </summary>
			public void Clone(AvatarInventory copy)
			{
				// Copies only these seven fields; new_flag, lock_flag, dist_flag, the gacha
				// fields, icon and m_SameItem on the target are left unchanged.
				copy.id = id;
				copy.status = status;
				copy.user_id = user_id;
				copy.avatar_id = avatar_id;
				copy.use_flag = use_flag;
				copy.body_id = body_id;
				copy.public_flag = public_flag;
			}
		}

		/// <summary>
		/// 返却値として受け取る構造体
		/// </summary>
		[Serializable]
		public struct Data
		{
			/// <summary>
			/// アバターの情報を取得するための構造体を複数個
			/// </summary>
			public AvatarInventory[] avatar_inventory;
		}
	}
	/// <summary>
	/// アバターバッグの情報取得用 複数codeバージョン
	/// </summary>
	[Serializable]
	public class PluralList : ErrorCode
	{
		/// <summary>
		/// 返却値として受け取るデータ
		/// </summary>
		public Data data;


		/// <summary>
		/// 返却値として受け取る構造体
		/// </summary>
		[Serializable]
		public struct Data
		{
			/// <summary>
			/// アバターの情報を取得するための構造体を複数個
			/// </summary>
			public List.AvatarInventory[] avatar_inventory;
		}
	}

	/// <summary>
	/// アバターバッグの外用リスト
	/// </summary>
	[Serializable]
	public class WishList : ErrorCode
	{
		/// <summary>
		/// 返却値として受け取るデータ
		/// </summary>
		public Data data;

		/// <summary>
		/// ほしいものリストの内容
		/// </summary>
		[Serializable]
		public class WishListItem : ItemSelectionViewItem.IItem
		{
			public int id;
			public int user_id;
			public int item_id;
			public string regist_date;
			public int status = -1;
			public int dist_flag;
			public string gacha_name;
			public ItemType item_type = ItemType.Avatar;

			public UnityEngine.Texture2D GetIcon()
			{
				return null;
			}
			public string GetText()
			{
				return null;
			}
			
			/// <summary>
			/// Wish list items always report enabled and selected, and supply no icon, text or
			/// info.
			/// </summary>
			public bool IsEnable { get { return true; } }
			public bool IsSelected { get { return true; } }
			public int ColorIndex { get; set; }
			public bool LoadRequestFlag { get; set; }

			public string GetInfo()
			{
				return null;
			}
		}


		/// <summary>
		/// 返却値として受け取る構造体
		/// </summary>
		[Serializable]
		public class Data
		{
			/// <summary>
			/// アバターの情報を取得するための構造体を複数個
			/// </summary>
			public WishListItem[] list;
			/// <summary>
			/// 次に取得したいデータがあるなら１、無いなら０
			/// </summary>
			public int next_page;
		}
	}
}
