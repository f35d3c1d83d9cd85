// Stand-in for DG.Tweening.Ease: the ease curves that src names, with DOTween's formulas.
using System;

namespace DG.Tweening
{
	public enum Ease
	{
		Linear,
		OutQuad,
		OutCubic,
		InBack,
		OutBack,
		OutBounce,
	}

	/// <summary>DOTween's ease formulas: the eased fraction for a fraction of the duration (Back overshoots by 1.70158).</summary>
	internal static class EaseCurve
	{
		const float Overshoot = 1.70158f;

		public static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.OutCubic:
					t -= 1f;
					return t * t * t + 1f;
				case Ease.InBack:
					return t * t * ((Overshoot + 1f) * t - Overshoot);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((Overshoot + 1f) * t + Overshoot) + 1f;
				case Ease.OutBounce:
					return Bounce(t);
				default:
					throw new ArgumentOutOfRangeException(nameof(ease));
			}
		}

		static float Bounce(float t)
		{
			if (t < 1f / 2.75f) { return 7.5625f * t * t; }
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
