// Stand-in for UnityEngine.Audio.AudioMixerSnapshot: a mixer setting to move to; there is no mixer to move here.
namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
		internal AudioMixerSnapshot() { }

		/// <summary>Moves the mixer to this snapshot over the given seconds; nothing is mixed, so nothing changes.</summary>
		public void TransitionTo(float timeToReach) { }
	}
}
