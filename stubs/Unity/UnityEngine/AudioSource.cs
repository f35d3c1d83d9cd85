// Stand-in for UnityEngine.AudioSource: keeps its clip, volume and play state on the frame clock; nothing is heard.
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	/// <summary>
	/// A played clip plays for its length of game time (Time.time), then stops unless it loops; a one-shot plays beside
	/// it for its own length. Stop ends both. A disabled or inactive source plays nothing.
	/// </summary>
	public sealed class AudioSource : Behaviour
	{
		/// <summary>Hidden so that a scene build leaves it null, as a new AudioSource has no clip.</summary>
		[SerializeField, HideInInspector] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] bool m_Loop;
		bool m_Playing;
		float m_StartTime;
		readonly List<float> m_OneShotEnds = new List<float>();

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool isPlaying
		{
			get
			{
				if (!isActiveAndEnabled) { return false; }
				m_OneShotEnds.RemoveAll(end => end <= Time.time);
				bool clipPlaying = m_Playing && m_Clip != null && (m_Loop || Time.time < m_StartTime + m_Clip.length);
				return clipPlaying || m_OneShotEnds.Count > 0;
			}
		}

		public void Play()
		{
			if (!CanPlay()) { return; }
			m_Playing = m_Clip != null;
			m_StartTime = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
			m_OneShotEnds.Clear();
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null || !CanPlay()) { return; }
			m_OneShotEnds.Add(Time.time + clip.length);
		}

		bool CanPlay()
		{
			if (isActiveAndEnabled) { return true; }
			Debug.LogWarning("Can not play a disabled audio source");
			return false;
		}
	}
}
