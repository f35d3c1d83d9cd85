// Stand-in for DG.Tweening.DOTween: makes tweens and runs the live ones each frame by Time.deltaTime (Engine.Updating).
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityStandIn;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> s_Tweens = new List<Tween>();

		static DOTween()
		{
			Engine.Updating += Update;
			Engine.Resetting += Clear;
		}

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Add(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
		}

		/// <summary>A tween of a value that only the setter sees, from startValue to endValue.</summary>
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			float value = startValue;
			return To(() => value, x => { value = x; setter(value); }, endValue, duration);
		}

		public static Sequence Sequence() { return Add(new Sequence()); }

		internal static T Add<T>(T tween) where T : Tween
		{
			s_Tweens.Add(tween);
			return tween;
		}

		/// <summary>Takes a tween out of the live ones: it is done (completed or killed).</summary>
		internal static void Remove(Tween tween)
		{
			tween.m_Active = false;
			s_Tweens.Remove(tween);
		}

		static void Update()
		{
			foreach (var tween in s_Tweens.ToArray())
			{
				if (tween.m_Active) { tween.Advance(Time.deltaTime); }
			}
		}

		static void Clear()
		{
			foreach (var tween in s_Tweens) { tween.m_Active = false; }
			s_Tweens.Clear();
		}
	}
}
