// Stand-in for Spine.Unity.SkeletonDataAsset: the asset a skeleton component is built from; it gives blank skeleton data, with the events the asset's values name.
using System;
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// The exported skeleton files are not here, so the data is blank (see SkeletonData); made once per asset. What the
	/// game hears of an export, the events keyed on its animations, the asset's values give (m_Animations, JsonUtility's rules).
	/// </summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		[Serializable]
		class AnimationEvents
		{
			public string name;
			public EventKey[] events;
		}

		[Serializable]
		class EventKey
		{
			public float time;
			public string name;
		}

		[SerializeField] AnimationEvents[] m_Animations;
		SkeletonData m_SkeletonData;
		AnimationStateData m_StateData;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (m_SkeletonData != null) { return m_SkeletonData; }
			m_SkeletonData = new SkeletonData();
			foreach (var keyed in m_Animations ?? new AnimationEvents[0])
			{
				var animation = m_SkeletonData.FindAnimation(keyed.name);
				foreach (var key in keyed.events ?? new EventKey[0]) { animation.m_Events.Add(new Event(key.time, new EventData(key.name))); }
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
