/*
 * Static helpers that turn room item data into placed objects and back. CreateItem builds an IItem
 * through ItemCode and derives an asset path from the kind and category. LoadDetailData then loads
 * that asset asynchronously, and only after the load are the item's fields filled and
 * OnCreationItem called. ToFurnitureCode goes the other way, copying a list of items into a
 * FurnitureCode. The other helpers compute a sort order from a grid position, attach a collider
 * from a Spine bounding box slot, and map a deco size to a scale factor.
 */
using System.Collections.Generic;
using BLPathFinder;
using UnityEngine;
using Spine.Unity;
using Spine;
using GameSystem.Asset;
using GameSystem.Pattern;
using GameSystem.Debugging;
using Game.FurnitureShop;
using Master.FurnitureShop;
using Master.Room;
using Master.Common;
using Proto.Room;
using LibResource.Extensions;

namespace Game.Room
{
	public static class Utility
	{
		// オーダー計算.
		public static int CalcRoomItemOrder(int x, int y, int width, int depth, bool inverse, int baseOrder)
		{
			// Example: x=2, y=3, width=4, depth=1 and baseOrder=100 give wd=6, gs=4 and order 90.
			// inverse only swaps width and depth between the two terms, so the sum and the result
			// stay the same, and a larger x+y gives a smaller order.
			var wd = x + (inverse ? depth : width);
			var gs = y + (inverse ? width : depth);
			
			var orders = baseOrder - (wd + gs);

			return orders;
		}
		public static Category GetCategory(int categoryId)
		{
			return (Category)categoryId;
		}
		
		/// <summary>
		/// BoundingBoxで範囲を作る共通処理
		/// </summary>
		public static PolygonCollider2D CreatePolygonCollider2DByBoundingBox(GameObject target, Skeleton skeleton, string slotName)
		{
			PolygonCollider2D polygonCollider2D = null;
			// If the skeleton has no slot with that name, no collider is added and null is
			// returned.
			var slot = skeleton.FindSlot( slotName );
			if( slot != null )
			{
				//SkeletonBoundingBoxのアタッチメントをPolygonColliderに貼る
				polygonCollider2D = SkeletonUtility.AddBoundingBoxAsComponent(slot.Attachment as BoundingBoxAttachment, slot, target, true, true);
				
				// The polygon is shifted by the slot bone's position in skeleton space.
				var offset = slot.Bone.GetSkeletonSpacePosition();
				polygonCollider2D.offset = offset;
			}
			
			return polygonCollider2D; 
		}
		
		/// <summary>
		/// リストの部屋アイテム情報をコード化する
		/// </summary>
		public static FurnitureCode ToFurnitureCode(List<IItem> itemList)
		{
			FurnitureCode code = new FurnitureCode();
			// One entry per item, in list order; an empty list gives an empty array.
			code.furniture_code = new FurnitureCodeItem[itemList.Count];
			for (int i = 0; i < code.furniture_code.Length; ++i)
			{
				IItem item = itemList[i];
				var childCode = new FurnitureCodeItem();
				childCode.id = item.id;
				childCode.furniture_id = item.furnitureId;
				childCode.inverse = item.inverse;
				childCode.x = item.x;
				childCode.y = item.y;
				childCode.decoId = item.decoId;
				childCode.rotate = item.rotate;
				childCode.scale = item.scale;

				// Links each code entry back to the item it was made from.
				childCode.m_Item = item;
				
				code.furniture_code[i] = childCode;
			}
			
			return code;
		}
		
		public static IItem ItemCode(FurnitureCodeItem code, Kind kind, FurnitureShopSubCategorysData.Category category, int decoId = -1)
		{
			IItem item = null;
			
			switch (kind)
			{
				// Only the Room case copies x and y here; CreateItem sets position, id, furniture
				// id and inverse for every kind after loading.
				case Kind.Room:
					item = new RoomItem();
					item.x = code.x;
					item.y = code.y;
					item.code = code;
					break;
				case Kind.Wall:
					item = new WallItem();
					item.code = code;
					break;
				case Kind.House:
					item = new HouseItem() { category = (Category)category.category_id };
					item.code = code;
					break;
				case Kind.Deco:
					// A decoId argument other than -1 overrides the code's value and is written
					// back into code, e.g. decoId 7 sets both di.decoId and code.decoId to 7.
					var di = new DecoItem()
					{
						decoId = decoId == -1 ? code.decoId : decoId,
						rotate = code.rotate,
						scale = code.scale,
						x = code.x,
						y = code.y,
						category = (Category)category.category_id
					};
					item = di;
					code.decoId = di.decoId;
					item.code = code;
					break;
				case Kind.Frame:
					item = new FrameItem() { category = (Category)category.category_id };
					item.code = code;
					break;
				case Kind.Pet:
					item = new PetItem() { category = (Category)category.category_id };
					item.code = code;
					break;
			}
			// Null for a kind that isn't listed.
			return item;
		}

		public static void CreateItem(string prefabName, FurnitureCodeItem code, Kind kind, FurnitureShopSubCategorysData.Category category, bool nocheckattach = false, int decoId = -1, System.Action<IItem, FurnitureCodeItem, bool > OnCreationItem = null)
		{
			var item = ItemCode(code, kind, category, decoId);
			string path = null;

			switch (kind)
			{
				case Kind.Room:
					path = string.Format("Room/1_room/{0}/{1}.asset", category.unity_name, prefabName);
					break;
				// Wall leaves path null, and LoadDetailData does nothing for Wall, so
				// OnCreationItem is never called for wall items.
				case Kind.Wall:
					break;
				case Kind.House:
					path = string.Format("Room/3_house/{0}/{1}.asset", category.unity_name, prefabName);
					break;
				case Kind.Deco:
					path = string.Format("Room/4_deco/{0}/{1}.asset", category.unity_name, prefabName);
					break;
				case Kind.Frame:
					path = string.Format("Room/5_frame/{0}/{1}.asset", category.unity_name, prefabName);
					break;
				case Kind.Pet:
					path = string.Format("Room/6_pet/{0}/{1}.asset", category.unity_name, prefabName);
					break;
				default:
					break;
			}

			// Fields are copied from code only inside this callback, after the asset load
			// completes.
			LoadDetailData(path, kind, (data) =>
			{
				item.detail = data;

				item.x = code.x; 
				item.y = code.y;
				item.id = code.id;
				item.furnitureId = code.furniture_id;
				item.inverse = code.inverse;
				
				if(OnCreationItem != null)
				{
					OnCreationItem.Invoke(item, code, nocheckattach);
				}
			});		
		}
		
		static void LoadDetailData(string path, Kind kind, System.Action<RoomItemDataBase> OnLoadRoomItem)
		{
			switch (kind)
			{
				case Kind.Room:
					SingletonMonoBehaviour<Loader>.Instance.LoadAsync<RoomItemData>(path, data =>
					{
						OnLoadRoomItem(data as RoomItemDataBase);
					});
					break;
				case Kind.Wall:
					break;
				case Kind.House:
					SingletonMonoBehaviour<Loader>.Instance.LoadAsync<HouseItemData>(path, data =>
					{
						OnLoadRoomItem(data as RoomItemDataBase);
					});
					break;
				case Kind.Deco:
					SingletonMonoBehaviour<Loader>.Instance.LoadAsync<DecoItemData>(path, data =>
					{
						OnLoadRoomItem(data as RoomItemDataBase);
					});
					break;
				case Kind.Frame:
					SingletonMonoBehaviour<Loader>.Instance.LoadAsync<FrameItemData>(path, data =>
					{
						OnLoadRoomItem(data as RoomItemDataBase);
					});
					break;
				case Kind.Pet:
					SingletonMonoBehaviour<Loader>.Instance.LoadAsync<PetItemData>(path, data =>
					{
						OnLoadRoomItem(data as RoomItemDataBase);
					});
					break;
				default:
					break;
			}
		}

		public static float GetDecoScale(int size)
		{
			// The index is the size: 1 gives 0.65, 2 gives 1, 3 gives 1.41 and 0 gives 0; any size
			// of 4 or more falls back to 1.
			var kScale = new[]
			{
				0f,
				0.65f / 1f,
				1f / 1f,
				1.41f / 1f,
			};

			// サイズがサイド定義外の場合は等倍
			if(size >= kScale.Length)
			{
				return 1.0f;
			}

			return kScale[size];
		}
	}
}
