/*
 * Links RoomEditor's buttons to RoomModel so one room item can be edited at a time. When the model
 * reports a Room-kind item to edit, its position and flip are copied into its code and
 * snapshotted. The editor then gets either the existing edit object or a newly instantiated
 * skeleton with a collider. Decision writes the editor's values back and passes the item to the
 * model, while cancel only drops the reference.
 */
using UnityEngine;
using Spine.Unity;

namespace Game.Room
{
	/// @class RoomEditViewModel
	///
	/// @date 2020/08/19
	///
	/// @brief 家具の編集の表示を管理
	public class RoomEditViewModel : MonoBehaviour
    {
		//////////////////////////////////////////////////////
		// @Unity
		//////////////////////////////////////////////////////
		[SerializeField]
		private RoomEditor editor = null;
        [SerializeField]
        private RoomModel model = null;

		[SerializeField]
		private Transform root = null;

        //////////////////////////////////////////////////////
        // @メンバ
        //////////////////////////////////////////////////////

        /// <summary>
        /// 編集しているアイテム
        /// </summary>
        private RoomItem edittingRoomItem;

        // Startは初期化処理　最初に一回だけ起動
        void Start()
        {
			editor.OnClickCancelButton += OnClickCancel;
			editor.OnClickDecisionButton += OnClickDecision;
			editor.OnClickInverseButton += OnClickInverse;
			// The editor's delete request goes straight to the model.
			editor.DeleteJob += model.DeleteJob;
			model.OnAddEdittingItem += OnAddeEdittingItem;
		}

        // Updateは、描画更新前に都度都度起動
        void Update()
        {
			
		}

		private void OnAddeEdittingItem(FurnitureShop.Kind kind, IItem item)
		{
			if (kind != FurnitureShop.Kind.Room)
			{
				return;
			}

			edittingRoomItem = item as RoomItem;
			RoomItemData data = item.detail as RoomItemData;
			// コードを更新
			item.code.x = item.x;
			item.code.y = item.y;
			item.code.inverse = item.inverse;

			// An existing edit object is reused; otherwise one is created and stored in
			// model.editObject for later calls.
			if (model.editObject)
			{
				var renderer = model.editObject.GetComponent<SkeletonRenderer>();
				editor.SetEditObject(item, renderer, item.id, item.x, item.y, data.width, data.depth, item.inverse);
				// 編集前のデータを保存
				item.code.StockOld();
			}
			else
			{
				// Passing false keeps the prefab's local transform relative to root.
				var clone = Instantiate( data.skeletonObject, root , false );
				edittingRoomItem.drawObject = clone;

				Utility.CreatePolygonCollider2DByBoundingBox(clone.gameObject, clone.skeleton, data.colliderSlotName);
				editor.SetEditObject(item, clone, item.id, item.x, item.y, data.width, data.depth, item.inverse);
				// 編集前のデータを保存
				item.code.StockOld();
				model.editObject = clone.gameObject;
			}
		}

		public void OnClickDecision(GameObject button, int x, int y , bool inverse)
		{
			// The current code values become the old ones before the editor's values overwrite
			// both item and code.
			edittingRoomItem.code.old_x = edittingRoomItem.code.x;
			edittingRoomItem.code.old_y = edittingRoomItem.code.y;
			edittingRoomItem.code.old_inverse = edittingRoomItem.code.inverse;
			edittingRoomItem.code.x = edittingRoomItem.x = x;
			edittingRoomItem.code.y = edittingRoomItem.y = y;
			edittingRoomItem.code.inverse = edittingRoomItem.inverse = inverse;

            model.AddRoomItem(edittingRoomItem);

			// After this, OnClickInverse needs a new edit item to be set first.
			this.edittingRoomItem = null;
		}

		public void OnClickCancel(GameObject button)
        {
			this.edittingRoomItem = null;
		}

		public void OnClickInverse(GameObject button)
        {
			// Only the item's flag is toggled; code.inverse is written on decision from the value
			// the editor passes.
			this.edittingRoomItem.inverse = !this.edittingRoomItem.inverse;
		}
	}
}
