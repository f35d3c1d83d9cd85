// Stand-in for spine-csharp's setup data (SkeletonData, SlotData, Skin, Animation, EventData, Event, AnimationStateData): what a skeleton is built from.
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// A skeleton's setup. The stand-in has no exported skeleton files, so a data asset gives blank data: the default
	/// skin and what the asset's values name. An animation asked for by a name it does not know is made then, 1 second long.
	/// </summary>
	public class SkeletonData
	{
		const float UnknownAnimationDuration = 1f;

		public ExposedList<Skin> skins = new ExposedList<Skin>();
		readonly ExposedList<SlotData> m_Slots = new ExposedList<SlotData>();
		readonly ExposedList<Animation> m_Animations = new ExposedList<Animation>();

		internal SkeletonData()
		{
			skins.Add(new Skin("default"));
		}

		public ExposedList<SlotData> Slots { get { return m_Slots; } }

		public ExposedList<Animation> Animations { get { return m_Animations; } }

		internal Skin defaultSkin { get { return skins.Items[0]; } }

		public SlotData FindSlot(string slotName)
		{
			foreach (var slot in m_Slots)
			{
				if (slot.name == slotName) { return slot; }
			}
			return null;
		}

		/// <summary>The animation of that name, made (the seconds given or 1 second, no events) when the data does not know it.</summary>
		internal Animation FindAnimation(string animationName, float duration = 0f)
		{
			foreach (var animation in m_Animations)
			{
				if (animation.name == animationName) { return animation; }
			}
			var made = new Animation(animationName, duration > 0f ? duration : UnknownAnimationDuration);
			m_Animations.Add(made);
			return made;
		}
	}

	public class SlotData
	{
		public string name;
		/// <summary>The attachment a slot of this data starts with.</summary>
		internal Attachment m_SetupAttachment;

		internal SlotData(string name) { this.name = name; }

		public string Name { get { return name; } }

		/// <summary>The setup alpha that slots of this data start with.</summary>
		public float A { get; set; } = 1f;
	}

	public struct AttachmentKeyTuple
	{
		public readonly int slotIndex;
		public readonly string name;

		public AttachmentKeyTuple(int slotIndex, string name)
		{
			this.slotIndex = slotIndex;
			this.name = name;
		}
	}

	/// <summary>A set of attachments by slot index and name.</summary>
	public class Skin
	{
		readonly Dictionary<AttachmentKeyTuple, Attachment> m_Attachments = new Dictionary<AttachmentKeyTuple, Attachment>();

		public Skin(string name) { Name = name; }

		public string Name { get; }

		public Dictionary<AttachmentKeyTuple, Attachment> Attachments { get { return m_Attachments; } }

		public void AddAttachment(int slotIndex, string name, Attachment attachment)
		{
			m_Attachments[new AttachmentKeyTuple(slotIndex, name)] = attachment;
		}
	}

	/// <summary>An animation: its name, its length in seconds and the events keyed on its timeline.</summary>
	public class Animation
	{
		public string name;
		internal readonly float m_Duration;
		/// <summary>The timeline's events, each at its Time; blank data has none.</summary>
		internal readonly List<Event> m_Events = new List<Event>();

		internal Animation(string name, float duration)
		{
			this.name = name;
			m_Duration = duration;
		}

		public string Name { get { return name; } }
	}

	public class EventData
	{
		internal EventData(string name) { Name = name; }

		public string Name { get; }
	}

	/// <summary>An event keyed on an animation's timeline, raised by AnimationState.Event when the track passes its time.</summary>
	public class Event
	{
		internal readonly float m_Time;

		internal Event(float time, EventData data)
		{
			m_Time = time;
			Data = data;
		}

		public EventData Data { get; }

		public int Int { get; internal set; }

		public string String { get; internal set; }
	}

	public class AnimationStateData
	{
		public SkeletonData skeletonData;

		internal AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }
	}
}
