// Stand-in for UnityEngine.Animator: keeps the state played and the parameters set, runs the state's time on the frame clock and sends its animation events.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	/// <summary>
	/// Nothing is animated. Play(state) starts the state's time at 0; each frame (Engine.Updating) a live, enabled
	/// animator advances it by Time.deltaTime, times the float parameter the state names as its speed, and sends each
	/// animation event passed to the scripts on its GameObject, as Unity's animation events do. The authored controller is
	/// not here, so the states that a job needs are described in the scene table under "m_States":
	/// [ { "name": "FadeIn", "speedParameter": "Speed", "events": [ { "time": 2, "functionName": "AnimationEnd" } ] } ].
	/// A state not described has no events.
	/// </summary>
	public class Animator : Behaviour
	{
		[Serializable]
		internal sealed class StateDescription
		{
			public string name;
			/// <summary>The float parameter that multiplies the state's speed; none when empty.</summary>
			public string speedParameter;
			public List<AnimationEventDescription> events;
		}

		[Serializable]
		internal sealed class AnimationEventDescription
		{
			/// <summary>Seconds from the state's start (at speed 1).</summary>
			public float time;
			public string functionName;
		}

		static readonly List<Animator> s_Animators = new List<Animator>();

		[SerializeField] List<StateDescription> m_States = new List<StateDescription>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		StateDescription m_State;
		/// <summary>The state's seconds (a double, so that 1/30 s steps add up exactly).</summary>
		double m_Time;

		static Animator()
		{
			Engine.Updating += UpdateAll;
			Engine.Resetting += s_Animators.Clear;
		}

		public Animator() { s_Animators.Add(this); }

		public void Play(string stateName)
		{
			m_State = m_States.Find(s => s.name == stateName) ?? new StateDescription { name = stateName };
			m_Time = 0f;
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }

		static void UpdateAll()
		{
			s_Animators.RemoveAll(a => a.m_Destroyed);
			foreach (var animator in s_Animators.ToArray())
			{
				if (!animator.m_Destroyed && animator.isActiveAndEnabled && Engine.IsLive(animator.gameObject)) { animator.Advance(Time.deltaTime); }
			}
		}

		void Advance(float deltaTime)
		{
			var state = m_State;
			if (state == null || state.events == null) { return; }
			float speed;
			if (string.IsNullOrEmpty(state.speedParameter) || !m_Floats.TryGetValue(state.speedParameter, out speed)) { speed = 1f; }
			double from = m_Time;
			m_Time += deltaTime * speed;
			foreach (var e in state.events)
			{
				if (e.time >= from && e.time < m_Time && m_State == state && isActiveAndEnabled) { gameObject.SendMessage(e.functionName); }
			}
		}
	}
}
