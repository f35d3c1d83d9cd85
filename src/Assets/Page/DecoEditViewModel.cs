/*
 * Connects a DecoEditor's buttons to the RoomModel for editing decorations. Start subscribes and
 * OnDestroy unsubscribes the same set of handlers. When the model reports a Deco item entering
 * edit, the handler reuses the model's current edit object if there is one. Otherwise it
 * instantiates the item's skeleton, centres it in the view, builds its collider and registers it
 * as the edit object. Either way the item's stored placement goes to the editor. Decision writes
 * the editor's values back into the item and its code, keeping the previous code values as old_*,
 * and hands the item to model.AddDecoItem.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;
using GameSystem;
using Game.Avatar;
using GameSystem.Pattern;
using Game.Network;
using Game.SE;
using GameSystem.CommonResource;
using Master;
using Common.Define;
using GameSystem.NetWork;
using Master.Room;
using LitJson;
using Spine.Unity;
using Spine;
using System;
using AnimationState = Spine.AnimationState;

namespace Game.Room
{
	public class DecoEditViewModel : MonoBehaviour
	{
		#region 変数

		[SerializeField]
		private DecoEditor editor = null;

		[SerializeField]
		private RoomModel model = null;

		[SerializeField]
		private Transform root;

		[SerializeField]
		private UICamera m_UICameraScr = null;

		private DecoItem edittingDecoItem;

		#endregion

		#region プロパティ



		#endregion

		#region メソッド

		// Use this for initialization
		void Start()
		{ 
			editor.OnClickCancelButton += OnClickCancel;
			editor.OnClickDecisionButton += OnClickDecision;
			editor.OnClickInverseButton += OnClickInverse;
			editor.OnClickScaleButton += OnClickScale;
			editor.OnClickRotateButton += OnClickRotate;
			// The editor's DeleteJob event is wired straight to the model, so deletions do not
			// pass through this class.
			editor.DeleteJob += model.DeleteJob;
			model.OnAddEdittingItem += OnAddeEdittingItem;
		}

		// 破棄時にイベントを解除
		void OnDestroy()
		{ 
			editor.OnClickCancelButton			-= OnClickCancel;
			editor.OnClickDecisionButton		-= OnClickDecision;
			editor.OnClickInverseButton			-= OnClickInverse;
			editor.OnClickScaleButton			-= OnClickScale;
			editor.OnClickRotateButton			-= OnClickRotate;
			editor.DeleteJob					-= model.DeleteJob;
			model.OnAddEdittingItem				-= OnAddeEdittingItem;
		}

		// Update.
		void Update()
		{
		}

		/// <summary>
		/// Other kinds return without touching edittingDecoItem, so the previously held deco item
		/// stays in place.
		/// </summary>
		private void OnAddeEdittingItem(FurnitureShop.Kind kind, IItem item)
		{
			if( kind != FurnitureShop.Kind.Deco )
			{
				return;
			}

			this.edittingDecoItem = item as DecoItem;
			DecoItemData decoItemData = item.detail as DecoItemData;

			// 配置済みかを確認
			if( model.editObject )
			{

				// An object already being edited keeps its existing SkeletonRenderer; no new
				// instance is created.
				var skeletonRenderer = model.editObject.GetComponent<SkeletonRenderer>();

				// 各値を設定
				editor.SetEditObject(
					item				: item,
					skeleton			: skeletonRenderer,
					fid				: item.id,
					id					: edittingDecoItem.decoId,
					x					: item.x,
					y					: item.y,
					scale				: item.scale,
					rotate				: item.rotate,
					inverse				: item.inverse,
					category			: item.detail.category);
			}
			// 配置していない時
			else
			{
				// オブジェクト生成
				SkeletonRenderer skeletonRenderer = UnityEngine.Object.Instantiate<SkeletonRenderer>(decoItemData.getSkeletonRenderer( edittingDecoItem.decoId) );

				// 画面中央に配置
				Vector3 v = new Vector3( this.m_UICameraScr.GetViewWidth()  / 2 , this.m_UICameraScr.GetViewHeight() / 2, this.root.position.z );
				// The view centre is converted to scene world space. For example, a 720 by 1280
				// view gives (360, 640) before conversion.
				v = this.m_UICameraScr.CalcSceneWorldPosition(v);
				// z is reapplied after the conversion so the object lies in root's depth plane,
				// whatever z the conversion returns.
				v.z = root.position.z;
				skeletonRenderer.transform.position = v;
				// SetParent keeps the world position by default, so the centred position set above
				// survives reparenting.
				skeletonRenderer.transform.SetParent( root );

				// スケルトンからコライダーを生成
				Utility.CreatePolygonCollider2DByBoundingBox( skeletonRenderer.gameObject , skeletonRenderer.skeleton, decoItemData.getColliderSlotName(edittingDecoItem.decoId));

				// 各値を設定
				editor.SetEditObject(
					item				: item,
					skeleton			: skeletonRenderer,
					fid				: item.id,
					id					: edittingDecoItem.decoId,
					x					: item.x,
					y					: item.y,
					scale				: item.scale,
					rotate				: item.rotate,
					inverse				: item.inverse,
					category			: item.detail.category);

				// モデルで編集中としてオブジェクトを設定
				model.editObject = skeletonRenderer.gameObject;
			}
		}


		/// <summary>
		/// The current code values are copied into old_* before being overwritten, so the code
		/// holds both the previous and the new placement.
		/// </summary>
		public void OnClickDecision(GameObject button, DecoEditor.EditItem editItem)
		{
			this.edittingDecoItem.code.old_x		= this.edittingDecoItem.code.x;
			this.edittingDecoItem.code.old_y		= this.edittingDecoItem.code.y;
			this.edittingDecoItem.code.old_inverse	= this.edittingDecoItem.code.inverse;
			this.edittingDecoItem.code.old_rotate	= this.edittingDecoItem.code.rotate;
			this.edittingDecoItem.code.old_scale	= this.edittingDecoItem.code.scale;

			this.edittingDecoItem.x		= editItem.posX;
			this.edittingDecoItem.y		= editItem.posY;
			this.edittingDecoItem.inverse	= false;		// 一旦リセットして反転できるように.
			this.edittingDecoItem.rotate	= editItem.rotate;
			this.edittingDecoItem.inverse	= editItem.inverse;
			this.edittingDecoItem.scale	= editItem.scale;

			// The item's own properties and its code are separate stores, and both receive the
			// same editor values.
			this.edittingDecoItem.code.x		= editItem.posX;
			this.edittingDecoItem.code.y		= editItem.posY;
			this.edittingDecoItem.code.inverse	= false;		// 一旦リセットして反転できるように.
			this.edittingDecoItem.code.rotate	= editItem.rotate;
			this.edittingDecoItem.code.inverse	= editItem.inverse;
			this.edittingDecoItem.code.scale	= editItem.scale;

			model.AddDecoItem(this.edittingDecoItem);
		}

		// 設定のキャンセル.
		public void OnClickCancel(UnityEngine.GameObject button)
		{
			// Only the reference is dropped here; the instantiated object and model.editObject are
			// left as they are.
			this.edittingDecoItem = null;
		}

		public void OnClickInverse(UnityEngine.GameObject button)
		{
			// Only the item property flips here, not code.inverse; Decision later overwrites both
			// from editItem.inverse.
			this.edittingDecoItem.inverse = !this.edittingDecoItem.inverse;
		}

		public void OnClickScale(UnityEngine.GameObject button)
		{
		}

		public void OnClickRotate(UnityEngine.GameObject button)
		{
		}

		#endregion
	}  
}
