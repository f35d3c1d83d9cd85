// Stand-in for Spine.Unity.SkeletonDataAsset: the asset a skeleton component is built from; it gives blank skeleton data.
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// The exported skeleton files are not here, so the data is blank (see SkeletonData) but for the bounding boxes the
	/// asset's values give (a slot each, the box its setup attachment: the hit areas the game reads); made once per asset.
	/// </summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		[System.Serializable]
		public class BoundingBox
		{
			public string slot;
			/// <summary>x, y pairs in the slot's bone space.</summary>
			public float[] vertices;
		}

		[SerializeField] BoundingBox[] m_BoundingBoxes = new BoundingBox[0];
		SkeletonData m_SkeletonData;
		AnimationStateData m_StateData;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (m_SkeletonData == null)
			{
				m_SkeletonData = new SkeletonData();
				foreach (var box in m_BoundingBoxes)
				{
					var attachment = new BoundingBoxAttachment(box.slot) { m_Vertices = box.vertices };
					m_SkeletonData.Slots.Add(new SlotData(box.slot) { m_SetupAttachment = attachment });
					m_SkeletonData.defaultSkin.AddAttachment(m_SkeletonData.Slots.Count - 1, box.slot, attachment);
				}
			}
			return m_SkeletonData;
		}

		public AnimationStateData GetAnimationStateData()
		{
			if (m_StateData == null) { m_StateData = new AnimationStateData(GetSkeletonData(false)); }
			return m_StateData;
		}
	}
}
