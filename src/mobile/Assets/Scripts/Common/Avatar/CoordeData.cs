/*
 * Tracks worn avatar items by the categories each occupies and converts that state to and from a
 * comma-separated avatar code. Attaching loads the item's asset asynchronously; when it arrives,
 * displaced items are removed and the new one registered, and a pending-load counter lets callers
 * wait with WaitForLoading. One Info can sit under several category keys, so id lookups dedupe and
 * removals clear all of an item's keys.
 */
using System.Collections.Generic;
using System.Linq;
using Proto.User;
using GameSystem.Text;
using Master.Avatar;
using System.Collections;
using System;
using UnityEngine;

namespace Game.Avatar
{
	[System.Serializable]
	public class CoordeData
	{
		private const string EDITED_PREFAB = "_g";

		/// <summary>
		/// Filled by ResoucePath with the category folder and prefab name, e.g. folder "15_hair"
		/// and prefab "h01" give Avatar/Parts/15_hair/h01.asset.
		/// </summary>
		private const string AVATAR_ASSETDATA = "Avatar/Parts/{0}/{1}.asset";

		public class Info
		{
			public AvatarItemDataBase data;
			public int color = 0;
			public int id = 0;
			public int avatarId = 0;
			public Category category = Category.None;
		}

		public Dictionary<Category, Info> coordinates { get; private set; }

		/// <summary>
		/// Raised when an attach starts and lowered in its load callback, so it counts loads still
		/// in flight.
		/// </summary>
		private int attachingCount = 0;

		public bool isAttaching { get { return attachingCount != 0; } }

		public static Dictionary<int, string> resoucesPaths { get; private set; }

		/// <summary>
		/// Key is the category's int value and folder its enum name minus the first character, e.g.
		/// _15_hair gives "15_hair"; None instead adds key 1 as "1_set_clothe".
		/// </summary>
		static CoordeData()
		{
			resoucesPaths = new Dictionary<int, string>();
			foreach (Category item in Enum.GetValues(typeof(Category)))
			{
				if (item == Category.None)
				{
					resoucesPaths.Add(1, "1_set_clothe");
					continue;
				}
				resoucesPaths.Add((int)item, item.ToString().Substring(1));
			}
		}

		/// <summary>
		/// AvatarCode文字列(parent-avatarId,parent-avatarId...)から復元するパターンで使われます。
		/// AvatarCode文字列で保持されているデータは複数同時着用状態の場合はずれているので、
		/// ここで、複合状態からすべて一つでも着用できている状態にコーデデータを作り直します。
		/// </summary>
		/// <returns>The create.</returns>
		/// <param name="avatarCode">Avatar code.</param>
		public static CoordeData Create(AvatarCode[] avatarCode)
		{
			var coordeData = new CoordeData();
			foreach (var data in avatarCode)
			{
				var avatar = AvatarIndexMasterData.Instance[data.avatar_id];
				coordeData.AttachAvatarItem(avatar.category_id, data.id, data.avatar_id, avatar.prefab_name, data.color);
			}
			// Attaches finish asynchronously, so wait on WaitForLoading before reading
			// coordinates.
			return coordeData;
		}


		public CoordeData()
		{
			coordinates = new Dictionary<Category, Info>();
		}

		public override string ToString()
		{
			var str = string.Empty;
			foreach (var coorde in coordinates)
				str += string.Format("\ncategory:{0} id:{1} data:{2}", coorde.Key, coorde.Value.id, coorde.Value.data.name);
			return str;
		}

		public IEnumerator WaitForLoading()
		{
			yield return new WaitUntil(() => { return !isAttaching; });
		}

		public void AttachAvatarItem(int categoryId, int id, int avatarId, string prefabName, int color = 0, System.Action<AvatarItemDataBase> OnAttachAvatarItem = null)
		{
			attachingCount++;
			var info = new Info();
			info.id = id;
			info.avatarId = avatarId;
			info.color = 0;
			var category = (Category)categoryId;
			info.category = category;
			// Only colored hair or eyebrow switches to the "_g" asset, e.g. prefab "h01" with
			// color 3 loads "h01_g".
			if (color != 0)
			{
				if (category == Category._15_hair || category == Category._14_eyebrow)
					prefabName += EDITED_PREFAB;
			}
			info.color = color;
			LoadAvatarData(categoryId, prefabName, (basedata) =>
			{
				info.data = basedata;
				var data = info.data;
				// Each worn item sharing one of the new item's categories is taken off whole: new
				// item on A and B with worn X on A and C removes A and C, then A and B get the new
				// Info.
				for (var i = 0; i < data.Categorys.Length; i++)
				{
					var category1 = data.Categorys[i];//このカテゴリを着用する前に着用していた同カテゴリのものを脱ぐ処理 ↓
					var detChIfos = GetDetouchAvatarList(new[] { category1 });
					foreach (var detChIfo in detChIfos)
					{
						foreach (var detCategory in detChIfo.data.Categorys)
						{
							if (coordinates.ContainsKey(detCategory))
								coordinates.Remove(detCategory);
						}
					}
				}
				for (var i = 0; i < data.Categorys.Length; i++)
					coordinates[data.Categorys[i]] = info;

				attachingCount--;
				if (OnAttachAvatarItem != null) OnAttachAvatarItem(info.data);
			});
		}

		/// <summary>
		/// 特定インベントリカテゴリ間ですでに着用しているファッションがあるかどうかチェックする
		/// </summary>
		/// <returns>The attach.</returns>
		/// <param name="id">Inventory identifier.</param>
		/// <param name="isAvatarId">If set to <c>true</c> is avatar identifier.</param>
		public bool IsAttached(int id, bool isAvatarId = false)
		{
			return isAvatarId ? coordinates.Values.Where(info => info.avatarId == id).Count() > 0 :
				coordinates.Values.Where(info => info.id == id).Count() > 0;
		}

		/// <summary>
		/// 特定カテゴリドリカテゴリの着用しているファッションの情報を取得
		/// </summary>
		/// <returns>The attached category.</returns>
		/// <param name="category">Category.</param>
		public Info GetAttachedCategory(Category category)
		{
			Info attachedData = null;
			// Matches the category given at attach time, not the key, so an item held only under a
			// secondary key is missed; several matches return the last one enumerated, none
			// returns null.
			foreach (var info in coordinates)
			{
				if (info.Value.category == category)
					attachedData = info.Value;
			}
			return attachedData;
		}

		public void GetDetouchAvatarList(int categoryId, string prefabName, System.Action<List<Info>> OnGetDectouchAvatarList)
		{
			// Loads the candidate's data first so its full category list is known before computing
			// which worn items it would displace.
			LoadAvatarData(categoryId, prefabName, (avatar) =>
			{
				OnGetDectouchAvatarList(GetDetouchAvatarList(avatar.Categorys));
			});
		}

		private List<Info> GetDetouchAvatarList(Category[] categorys)
		{
			var idChIfo = new Dictionary<int, Info>();
			foreach (var item in categorys)
			{
				if (!coordinates.ContainsKey(item)) continue;
				var info = coordinates[item];
				for (var i = 0; i < info.data.Categorys.Length; i++)
				{
					// Indexed without a check, so every category a worn item lists must still be a
					// key; attach and detach remove all of an item's keys together.
					var info2 = coordinates[info.data.Categorys[i]];
					if (!idChIfo.ContainsKey(info2.id))
						idChIfo.Add(info2.id, info2);
				}
			}
			return idChIfo.Values.ToList();
		}

		public void DetouchAvatarItem(int id)
		{
			// Keys are gathered first because removing entries while enumerating the dictionary
			// would throw.
			var category = new List<Category>();
			foreach (var item in coordinates)
			{
				if (item.Value.id != id) continue;
				category.Add(item.Key);
			}
			foreach (var item in category)
				coordinates.Remove(item);
		}

		public string ToAvatarCode()
		{
			var stb = TextManager.builder;
			stb.Length = 0;
			var idAvIds = new Dictionary<int, int>();
			/////複数着用しているものについて id-avatarIdが連続していない問題 for a60手伝い２
			foreach (var info in coordinates)
			{
				// Writes each id once as id-avatarId, plus -color when nonzero, e.g.
				// "12-345-2,13-400"; entry order follows dictionary enumeration.
				if (!idAvIds.ContainsKey(info.Value.id))
				{
					stb.AppendFormat("{0}-{1}", info.Value.id, info.Value.avatarId);
					if (info.Value.color != 0)
						stb.AppendFormat("-{0}", info.Value.color);
					stb.Append(",");
					idAvIds.Add(info.Value.id, info.Value.avatarId);
				}
			}
			if (stb.Length > 0)
			{
				stb.Length -= 1;
				return stb.ToString();
			}
			return string.Empty;
		}

		public void GetChangeColor(Category category, int paletteIndex, System.Action<AvatarItemDataBase> OnLoadAvatarItemDataBase)
		{
			// Other categories have a single asset, so the current data is handed back unchanged;
			// a category that is not worn throws KeyNotFoundException.
			if (category != Category._15_hair && category != Category._14_eyebrow)
			{
				var info = coordinates[category];
				OnLoadAvatarItemDataBase(info.data);
				return;
			}

			var keyName = "_g";
			var item = coordinates[category];
			if (item.data.name.Contains(keyName) && paletteIndex != 0)
			{
				OnLoadAvatarItemDataBase(item.data);
				return;
			}
			// Clearing the color renames the loaded asset object itself, removing "_g", before
			// loading the plain variant; e.g. "h01_g" with palette 0 loads "h01", and "h01" with
			// palette 3 loads "h01_g".
			if (paletteIndex == 0)
				item.data.name = item.data.name.Replace(keyName, "");
			LoadAvatarData((int)category,
					  item.data.name + (paletteIndex == 0 ? "" : keyName),
					  (avatar) =>
			{
				OnLoadAvatarItemDataBase(avatar);
			});
		}

		private void LoadAvatarData(int categoryId, string prefabName, System.Action<AvatarItemDataBase> action = null)
		{
			var path = ResoucePath(categoryId, prefabName);
			GameSystem.Asset.Loader.Instance.LoadAsync<AvatarItemDataBase>(path, (avatar) =>
			{
				action(avatar);
			});
		}

		public static string ResoucePath(int categoryId, string prefabName)
		{
			return string.Format(AVATAR_ASSETDATA, resoucesPaths[categoryId], prefabName);
		}
	}
}
