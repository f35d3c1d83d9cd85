// Stand-in for DOTween's shortcut tweens on Transform, RectTransform and Image (DOMove, DOMoveX, DOLocalMoveX/Y, DOAnchorPos, DOAnchorPosX/Y, DOColor).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>Shortcuts: tweens whose target is the component, so they stop silently when it is destroyed.</summary>
	public static class ShortcutExtensions
	{
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
		{
			var tween = DOTween.To(() => target.position, v => target.position = v, endValue, duration);
			tween.m_Target = target;
			return tween;
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration)
		{
			return Axis(target, () => target.position, v => target.position = v, 0, endValue, duration);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			return Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration);
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
		{
			var tween = DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
			tween.m_Target = target;
			return tween;
		}

		/// <summary>
		/// In DOTween, DOAnchorPosX and DOAnchorPosY return a Vector2 tween. This stub returns a
		/// Vector3 tween instead, and its z is dropped when the value is written back to
		/// anchoredPosition.
		/// </summary>
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
		{
			return Axis(target, () => target.anchoredPosition, v => target.anchoredPosition = v, 0, endValue, duration);
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			return Axis(target, () => target.anchoredPosition, v => target.anchoredPosition = v, 1, endValue, duration);
		}

		public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
		{
			var tween = new TweenerCore<Color, Color, ColorOptions>(() => target.color, c => target.color = c, endValue, duration,
				(a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
			tween.m_Target = target;
			return DOTween.Add(tween);
		}

		/// <summary>A tween of one axis (0 x, 1 y) of a vector; the other axes keep what they hold at each step.</summary>
		static TweenerCore<Vector3, Vector3, VectorOptions> Axis(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, int axis, float endValue, float duration)
		{
			var tween = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, new Vector3(endValue, endValue, 0f), duration, (start, end, t) =>
			{
				var value = getter();
				if (axis == 0) { value.x = start.x + (end.x - start.x) * t; }
				else { value.y = start.y + (end.y - start.y) * t; }
				return value;
			});
			tween.m_Target = target;
			return DOTween.Add(tween);
		}
	}
}
