// Stand-in for DOTween's tween settings and controls (SetEase, SetDelay, OnComplete, Kill, IsPlaying, IsComplete).
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.m_Ease = ease;
			return t;
		}

		/// <summary>Seconds to wait before the tween starts (and reads its start value).</summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.m_Delay = delay;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.m_OnComplete = action;
			return t;
		}
	}

	public static class TweenExtensions
	{
		/// <summary>Stops the tween; with complete, it first jumps to its end and calls OnComplete.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (!t.m_Active) { return; }
			if (complete) { t.Goto(1f); }
			DOTween.Remove(t);
		}

		/// <summary>Whether the tween is live and not yet at its end (its delay counts as playing).</summary>
		public static bool IsPlaying(this Tween t) { return t.m_Active && !t.m_Complete; }

		/// <summary>Whether the tween ran (or was killed with complete) to its end.</summary>
		public static bool IsComplete(this Tween t) { return t.m_Complete; }
	}
}
