// Stand-in for spine-csharp's AnimationState and TrackEntry: the animation set on each track, run on the frame clock, raising Start, Event and Complete.
using System;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>
	/// Tracks of animations. SetAnimation makes an animation current at once (raising Start); AddAnimation queues one
	/// after the last of its track. Update advances the current ones: it raises Event for each timeline event passed and
	/// Complete when an animation reaches its end (a looping one at each period's end), and moves a track on to its
	/// queued entry when that entry's delay is reached. A non-looping animation stays current after its end, as in Spine.
	/// </summary>
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		public event TrackEntryDelegate Start;
		public event TrackEntryDelegate Complete;
		public event TrackEntryEventDelegate Event;

		readonly AnimationStateData m_Data;
		readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

		internal AnimationState(AnimationStateData data) { m_Data = data; }

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var entry = new TrackEntry(trackIndex, m_Data.skeletonData.FindAnimation(animationName), loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		/// <summary>
		/// Queues an animation after the last one of the track. A delay above 0 is the seconds from the start of the
		/// previous one; 0 or less waits for the previous one's end (plus the delay). On an empty track it starts at once,
		/// after the delay.
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var entry = new TrackEntry(trackIndex, m_Data.skeletonData.FindAnimation(animationName), loop);
			var last = GetCurrent(trackIndex);
			if (last == null)
			{
				entry.m_Delay = Math.Max(0f, delay);
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.m_Next != null) { last = last.m_Next; }
			last.m_Next = entry;
			entry.m_Delay = delay;
			if (delay <= 0f)
			{
				double duration = last.animation.m_Duration;
				if (last.loop && duration > 0f) { entry.m_Delay += duration * (1 + (int)(last.m_TrackTime / duration)); }
				else { entry.m_Delay += Math.Max(duration, last.m_TrackTime); }
			}
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex >= 0 && trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
		}

		/// <summary>Empties the track, its queued entries too.</summary>
		public void ClearTrack(int trackIndex)
		{
			if (trackIndex < m_Tracks.Count) { m_Tracks[trackIndex] = null; }
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (m_Tracks.Count <= trackIndex) { m_Tracks.Add(null); }
			m_Tracks[trackIndex] = entry;
			Start?.Invoke(entry);
		}

		/// <summary>Advances every track by the seconds given (SkeletonAnimation and SkeletonGraphic call it each frame).</summary>
		internal void Update(float deltaTime)
		{
			for (int i = 0; i < m_Tracks.Count; i++)
			{
				var current = m_Tracks[i];
				if (current == null) { continue; }
				double delta = deltaTime;
				if (current.m_Delay > 0f)
				{
					current.m_Delay -= delta;
					if (current.m_Delay > 0f) { continue; }
					delta = -current.m_Delay;
					current.m_Delay = 0f;
				}
				double from = current.m_TrackTime;
				current.m_TrackTime += delta;
				Raise(current, from, current.m_TrackTime);
				var next = current.m_Next;
				if (m_Tracks[i] == current && next != null && current.m_TrackTime >= next.m_Delay)
				{
					next.m_Delay = 0f;
					SetCurrent(i, next);
				}
			}
		}

		/// <summary>Raises the events and completions of an entry whose track time went from one time to another.</summary>
		void Raise(TrackEntry entry, double from, double to)
		{
			double duration = entry.animation.m_Duration;
			if (!entry.loop || duration <= 0f)
			{
				RaiseEvents(entry, from, to);
				if (!entry.m_Completed && to >= duration)
				{
					entry.m_Completed = true;
					Complete?.Invoke(entry);
				}
				return;
			}
			for (double start = Math.Floor(from / duration) * duration; start < to; start += duration)
			{
				RaiseEvents(entry, from - start, to - start);
				if (start + duration > from && start + duration <= to)
				{
					Complete?.Invoke(entry);
					if (GetCurrent(entry.trackIndex) != entry) { return; }
				}
			}
		}

		void RaiseEvents(TrackEntry entry, double from, double to)
		{
			foreach (var e in entry.animation.m_Events.ToArray())
			{
				if (e.m_Time >= from && e.m_Time < to && GetCurrent(entry.trackIndex) == entry) { Event?.Invoke(entry, e); }
			}
		}
	}

	/// <summary>An animation on a track: set, queued or current.</summary>
	public class TrackEntry
	{
		public readonly int trackIndex;
		public readonly Animation animation;
		public bool loop;
		internal TrackEntry m_Next;
		/// <summary>For the current entry, seconds before its time starts; for a queued one, the previous entry's time at which it starts.</summary>
		internal double m_Delay;
		/// <summary>Seconds the entry has played (a double, so that 1/30 s steps add up exactly).</summary>
		internal double m_TrackTime;
		internal bool m_Completed;

		internal TrackEntry(int trackIndex, Animation animation, bool loop)
		{
			this.trackIndex = trackIndex;
			this.animation = animation;
			this.loop = loop;
		}
	}
}
