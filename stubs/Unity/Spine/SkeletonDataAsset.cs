// Stand-in for Spine.Unity.SkeletonDataAsset: the asset a skeleton component is built from; it gives blank skeleton data.
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>The exported skeleton files are not here, so the data is blank (see SkeletonData); made once per asset.</summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		SkeletonData m_SkeletonData;
		AnimationStateData m_StateData;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (m_SkeletonData == null) { m_SkeletonData = new SkeletonData(); }
			return m_SkeletonData;
		}

		public AnimationStateData GetAnimationStateData()
		{
			if (m_StateData == null) { m_StateData = new AnimationStateData(GetSkeletonData(false)); }
			return m_StateData;
		}
	}
}
