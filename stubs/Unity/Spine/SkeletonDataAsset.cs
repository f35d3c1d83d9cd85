// Stand-in for Spine.Unity.SkeletonDataAsset: the asset a skeleton component is built from; it gives blank skeleton data, with the events, hit boxes and skins the asset's values name.
using System;
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// The exported skeleton files are not here, so the data is blank (see SkeletonData); made once per asset. What the
	/// game hears of an export, its animations' lengths and the events keyed on them, its bounding boxes (a slot each,
	/// the box its setup attachment: the hit areas the game reads), the other slots it finds by name (each with an
	/// image of the slot's name as its setup attachment) and the skins after the default one (as a face part's: an image
	/// of the slot's name on each slot it names, slots that show nothing at setup), the asset's values give
	/// (m_Animations, m_BoundingBoxes, m_Slots, m_Skins, JsonUtility's rules).
	/// </summary>
	public class SkeletonDataAsset : ScriptableObject
	{
		[Serializable]
		class AnimationEvents
		{
			public string name;
			/// <summary>Seconds; 0 leaves the blank data's length.</summary>
			public float duration;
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

		[Serializable]
		class NamedSkin
		{
			public string name;
			public string[] slots;
		}

		[SerializeField] AnimationEvents[] m_Animations;
		[SerializeField] BoundingBox[] m_BoundingBoxes;
		[SerializeField] string[] m_Slots;
		[SerializeField] NamedSkin[] m_Skins;
		SkeletonData m_SkeletonData;
		AnimationStateData m_StateData;

		/// <summary>
		/// quiet is ignored, since nothing is read or logged here; Spine's asset logs problems
		/// loading its exported files unless quiet is true.
		/// </summary>
		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (m_SkeletonData != null) { return m_SkeletonData; }
			m_SkeletonData = new SkeletonData();
			foreach (var keyed in m_Animations ?? new AnimationEvents[0])
			{
				var animation = m_SkeletonData.FindAnimation(keyed.name, keyed.duration);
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
			foreach (var named in m_Skins ?? new NamedSkin[0])
			{
				var skin = new Skin(named.name);
				foreach (var slot in named.slots ?? new string[0])
				{
					m_SkeletonData.Slots.Add(new SlotData(slot));
					skin.AddAttachment(m_SkeletonData.Slots.Count - 1, slot, new RegionAttachment(slot));
				}
				m_SkeletonData.skins.Add(skin);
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
