/*
 * Holds up to five Spine skeleton renderer prefabs for one room decoration, each paired with the
 * name of a slot whose bounding box becomes that decoration's collider. The two getters map an
 * index to the matching numbered pair. DecoEditViewModel passes a deco id as that index when it
 * instantiates and builds the collider.
 */
using UnityEngine;
using Common.Define;
using Spine.Unity;

namespace Game.Room
{
	/// <summary>
	/// ルーム内で使われる飾り.
	/// </summary>
	[CreateAssetMenu(menuName = "ルームアイテムデータ作成/DecoItemData", fileName = "DecoItemData")]
	public class DecoItemData : Game.Room.RoomItemDataBase
	{
		[System.Serializable]
		public class DecoSelect
		{
			/// <summary>
			/// The attribute names the sibling field skeletonRenderer, so the inspector offers slot
			/// names taken from that renderer.
			/// </summary>
			[Spine.Unity.SpineSlot("", "skeletonRenderer", true, true)]
			public string colliderSlotName;
			
			public SkeletonRenderer skeletonRenderer;
		}

		public DecoSelect[] m_DecoskeletonRenderer;

		public SkeletonRenderer skeletonRenderer0;

		[Spine.Unity.SpineSlot("", "skeletonRenderer0", true, true)]
		public string colliderSlotName0;

		public SkeletonRenderer skeletonRenderer1;

		[Spine.Unity.SpineSlot("", "skeletonRenderer1", true, true)]
		public string colliderSlotName1;

		public SkeletonRenderer skeletonRenderer2;

		[Spine.Unity.SpineSlot("", "skeletonRenderer2", true, true)]
		public string colliderSlotName2;

		public SkeletonRenderer skeletonRenderer3;

		[Spine.Unity.SpineSlot("", "skeletonRenderer3", true, true)]
		public string colliderSlotName3;

		public SkeletonRenderer skeletonRenderer4;

		[Spine.Unity.SpineSlot("", "skeletonRenderer4", true, true)]
		public string colliderSlotName4;

		/// <summary>
		/// Maps 0 to 4 onto the numbered fields. Any other index, such as 5 or -1, falls through to
		/// null, so callers must keep the id within 0 to 4.
		/// </summary>
		public SkeletonRenderer getSkeletonRenderer(int index)
		{
			switch( index )
			{
				case 0: return skeletonRenderer0;
				case 1: return skeletonRenderer1;
				case 2: return skeletonRenderer2;
				case 3: return skeletonRenderer3;
				case 4: return skeletonRenderer4;
			}

			return null;
		}

		/// <summary>
		/// Uses the same index mapping as getSkeletonRenderer, so one index always yields a
		/// renderer and its collider slot as a pair.
		/// </summary>
		public string getColliderSlotName(int index)
		{
			switch( index )
			{
				case 0: return colliderSlotName0;
				case 1: return colliderSlotName1;
				case 2: return colliderSlotName2;
				case 3: return colliderSlotName3;
				case 4: return colliderSlotName4;
			}

			return null;
		}
	}
}
