// Stand-in for Spine.Unity.SkeletonDataAsset: the asset a skeleton component is built from; it gives blank skeleton data, with the events and hit boxes the asset's values name.
using System;
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// The exported skeleton files are not here, so the data is blank (see SkeletonData); made once per asset. What the
	/// game hears of an export, the events keyed on its animations, its bounding boxes (a slot each, the box its setup
	/// attachment: the hit areas the game reads) and the other slots it finds by name (each with an image of the slot's
	/// name as its setup attachment), the asset's values give (m_Animations, m_BoundingBoxes, m_Slots, JsonUtility's rules).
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

		[Serializable]
		class BoundingBox
		{
			public string slot;
			/// <summary>x, y pairs in the slot's bone space.</summary>
			public float[] vertices;
		}

		[SerializeField] AnimationEvents[] m_Animations;
		[SerializeField] BoundingBox[] m_BoundingBoxes;
		[SerializeField] string[] m_Slots;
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
			foreach (var box in m_BoundingBoxes ?? new BoundingBox[0])
			{
				var attachment = new BoundingBoxAttachment(box.slot) { m_Vertices = box.vertices };
				m_SkeletonData.Slots.Add(new SlotData(box.slot) { m_SetupAttachment = attachment });
				m_SkeletonData.defaultSkin.AddAttachment(m_SkeletonData.Slots.Count - 1, box.slot, attachment);
			}
			foreach (var slot in m_Slots ?? new string[0])
			{
				var attachment = new RegionAttachment(slot);
				m_SkeletonData.Slots.Add(new SlotData(slot) { m_SetupAttachment = attachment });
				m_SkeletonData.defaultSkin.AddAttachment(m_SkeletonData.Slots.Count - 1, slot, attachment);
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
