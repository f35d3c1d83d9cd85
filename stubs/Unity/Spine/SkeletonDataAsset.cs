// Stand-in for Spine.Unity.SkeletonDataAsset: the asset a skeleton component is built from; it gives blank skeleton data, with the animations described.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// The exported skeleton files are not here, so the data is blank (see SkeletonData); made once per asset. The animations
	/// a job lists are described in the scene table under "m_Animations": [ { "name": "stay", "duration": 2 } ].
	/// </summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		[Serializable]
		internal sealed class AnimationDescription
		{
			public string name;
			/// <summary>Seconds.</summary>
			public float duration;
		}

		[SerializeField] List<AnimationDescription> m_Animations = new List<AnimationDescription>();
		SkeletonData m_SkeletonData;
		AnimationStateData m_StateData;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (m_SkeletonData == null)
			{
				m_SkeletonData = new SkeletonData();
				foreach (var animation in m_Animations) { m_SkeletonData.Animations.Add(new Animation(animation.name, animation.duration)); }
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
