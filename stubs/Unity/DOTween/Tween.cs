// Stand-in for DOTween's tweens (Tween, Tweener, TweenerCore, Sequence): a value eased from where it stands to an end over a duration, on the frame clock.
using System;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	/// <summary>
	/// A tween as DOTween.Update drives it: its delay counts first, then its value runs from start to end, eased, over its
	/// duration; at the end OnComplete is called and the tween is done. A tween whose target Unity object has been
	/// destroyed, or whose getter or setter throws, stops silently (DOTween's safe mode).
	/// </summary>
	public abstract class Tween
	{
		internal float m_Duration;
		internal float m_Delay;
		/// <summary>Seconds since the tween was made, its delay included (a double, so that 1/30 s steps add up exactly).</summary>
		internal double m_Elapsed;
		/// <summary>DOTween's default ease.</summary>
		internal Ease m_Ease = Ease.OutQuad;
		internal TweenCallback m_OnComplete;
		/// <summary>The Unity object a shortcut tween works on; null for DOTween.To.</summary>
		internal Object m_Target;
		internal bool m_Active = true;
		internal bool m_Started;
		internal bool m_Complete;

		/// <summary>Reads the start value; runs when the delay is over.</summary>
		internal abstract void Begin();

		/// <summary>Sets the value at the given eased fraction of the way (it may leave 0..1 with Back eases).</summary>
		internal abstract void Apply(float eased);

		internal void Advance(float deltaTime)
		{
			if (!ReferenceEquals(m_Target, null) && m_Target == null)
			{
				DOTween.Remove(this);
				return;
			}
			m_Elapsed += deltaTime;
			if (m_Elapsed < m_Delay) { return; }
			Goto(m_Duration <= 0f ? 1f : (float)Math.Min(1.0, (m_Elapsed - m_Delay) / m_Duration));
		}

		/// <summary>Moves to the given fraction of the way; at 1 the tween completes and calls OnComplete.</summary>
		internal void Goto(float fraction)
		{
			try
			{
				if (!m_Started)
				{
					m_Started = true;
					Begin();
				}
				Apply(EaseCurve.Evaluate(m_Ease, fraction));
			}
			catch (Exception)
			{
				DOTween.Remove(this);
				return;
			}
			if (fraction < 1f) { return; }
			m_Complete = true;
			DOTween.Remove(this);
			if (m_OnComplete == null) { return; }
			try
			{
				m_OnComplete();
			}
			catch (Exception e)
			{
				Engine.LogException(e);
			}
		}
	}

	public abstract class Tweener : Tween
	{
	}

	/// <summary>A sequence as src builds it: empty, so it completes at the next update.</summary>
	public sealed class Sequence : Tween
	{
		internal override void Begin()
		{
		}

		internal override void Apply(float eased)
		{
		}
	}
}

namespace DG.Tweening.Core
{
	/// <summary>A tween of a value of type T1 through a getter and a setter, to an end of type T2.</summary>
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		readonly DOGetter<T1> m_Getter;
		readonly DOSetter<T1> m_Setter;
		readonly T2 m_EndValue;
		readonly Func<T1, T2, float, T1> m_Evaluate;
		T1 m_StartValue;

		/// <summary>The evaluation gives the value at an eased fraction from the start value to the end value.</summary>
		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> evaluate)
		{
			m_Getter = getter;
			m_Setter = setter;
			m_EndValue = endValue;
			m_Duration = duration;
			m_Evaluate = evaluate;
		}

		internal override void Begin() { m_StartValue = m_Getter(); }

		internal override void Apply(float eased) { m_Setter(m_Evaluate(m_StartValue, m_EndValue, eased)); }
	}
}
