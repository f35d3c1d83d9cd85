// Stand-in for Arbor.ArborFSM: a state machine component that runs its states' StateBehaviours and moves between states.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandIn;

namespace Arbor
{
	/// <summary>
	/// Holds its states, serialized, and the ID of the start state. At Start each state's behaviours get OnStateAwake
	/// once, then the start state begins. A transition, to a link's state or to a State, is taken in the machine's LateUpdate
	/// (Arbor's default timing; the last asked for in a frame wins), one marked immediateTransition at once: the current state's
	/// behaviours get OnStateEnd and are disabled, the next state's are enabled and get OnStateBegin. A transition asked
	/// for inside OnStateBegin or OnStateEnd is taken as soon as that call returns.
	/// <para>In the scene table the behaviours are written inline, so they are made on the FSM's own GameObject, and a
	/// link is a StateLink { "stateID": n }. Two scenes, the first going to the second with Scene.GotoNext(0):</para>
	/// <code>
	/// "prefabs": { "Prefab/State/SceneStateMachine": { "name": "SceneStateMachine", "components": [
	///   { "$type": "Arbor.ArborFSM", "m_StartStateID": 1, "m_States": [
	///     { "m_StateID": 1, "m_Name": "Title", "m_Behaviours": [
	///       { "$type": "Game.State.Scene", "m_SceneName": "Title", "m_NextStates": [ { "stateID": 2 } ] } ] },
	///     { "m_StateID": 2, "m_Name": "Startup", "m_Behaviours": [
	///       { "$type": "Game.State.Scene", "m_SceneName": "Startup", "m_NextStates": [] } ] } ] } ] } }
	/// </code>
	/// </summary>
	public class ArborFSM : MonoBehaviour
	{
		[SerializeField] int m_StartStateID;
		[SerializeField] List<State> m_States = new List<State>();

		State m_CurrentState;
		/// <summary>The behaviours of the current state whose OnStateBegin has been called: those get OnStateEnd.</summary>
		readonly List<StateBehaviour> m_Begun = new List<StateBehaviour>();
		State m_PendingState;
		/// <summary>The state a link asked for, taken in LateUpdate.</summary>
		State m_LateState;
		bool m_Changing;
		bool m_StatesAwoken;

		public int startStateID { get { return m_StartStateID; } }

		public State currentState { get { return m_CurrentState; } }

		public State GetStateFromID(int stateID)
		{
			return m_States.FirstOrDefault(s => s != null && s.stateID == stateID);
		}

		/// <summary>Moves to the linked state, in this frame's LateUpdate (Arbor's default timing; a later call in the frame wins),
		/// or at once for a link marked immediateTransition; false when the link leads to no state.</summary>
		public bool Transition(StateLink nextStateLink)
		{
			if (nextStateLink == null) { return false; }
			var next = GetStateFromID(nextStateLink.stateID);
			if (nextStateLink.immediateTransition || next == null) { return TransitionNow(next); }
			return Transition(next);
		}

		/// <summary>Moves to the state in this frame's LateUpdate, as Arbor's Transition(State) does (a later call in the frame wins).</summary>
		public bool Transition(State nextState)
		{
			if (nextState == null || !m_States.Contains(nextState)) { return false; }
			m_LateState = nextState;
			return true;
		}

		/// <summary>Moves to the state at once (or, asked for while a state is beginning or ending, right after that).</summary>
		bool TransitionNow(State nextState)
		{
			if (nextState == null || !m_States.Contains(nextState)) { return false; }
			AwakeStates();
			m_LateState = null;
			m_PendingState = nextState;
			if (m_Changing) { return true; }
			m_Changing = true;
			try
			{
				while (m_PendingState != null)
				{
					var next = m_PendingState;
					m_PendingState = null;
					ChangeState(next);
				}
			}
			finally
			{
				m_Changing = false;
			}
			return true;
		}

		void Awake()
		{
			foreach (var state in m_States.Where(s => s != null))
			{
				foreach (var behaviour in state.behaviours.Where(b => b != null))
				{
					behaviour.m_StateMachine = this;
					behaviour.m_State = state;
				}
			}
		}

		void Start()
		{
			AwakeStates();
			if (m_CurrentState == null) { TransitionNow(GetStateFromID(m_StartStateID)); }
		}

		void LateUpdate()
		{
			if (m_LateState != null) { TransitionNow(m_LateState); }
			var state = m_CurrentState;
			if (state == null) { return; }
			foreach (var behaviour in state.behaviours.ToArray())
			{
				if (m_CurrentState != state) { return; }
				if (behaviour != null && behaviour.isActiveAndEnabled) { Send(behaviour, b => b.OnStateLateUpdate()); }
			}
		}

		void AwakeStates()
		{
			if (m_StatesAwoken) { return; }
			m_StatesAwoken = true;
			foreach (var behaviour in m_States.Where(s => s != null).SelectMany(s => s.behaviours).ToArray())
			{
				if (behaviour != null) { Send(behaviour, b => b.OnStateAwake()); }
			}
		}

		void ChangeState(State next)
		{
			var previous = m_CurrentState;
			if (previous != null)
			{
				var begun = m_Begun.ToArray();
				m_Begun.Clear();
				foreach (var behaviour in begun)
				{
					if (behaviour != null) { Send(behaviour, b => b.OnStateEnd()); }
				}
				foreach (var behaviour in previous.behaviours)
				{
					if (behaviour != null) { behaviour.enabled = false; }
				}
			}
			m_CurrentState = next;
			foreach (var behaviour in next.behaviours)
			{
				if (behaviour != null) { behaviour.enabled = true; }
			}
			foreach (var behaviour in next.behaviours.ToArray())
			{
				if (m_PendingState != null) { return; }
				if (behaviour == null) { continue; }
				m_Begun.Add(behaviour);
				Send(behaviour, b => b.OnStateBegin());
			}
		}

		/// <summary>Calls a behaviour as Unity calls a script: what it throws is logged and the machine goes on.</summary>
		static void Send(StateBehaviour behaviour, System.Action<StateBehaviour> call)
		{
			try
			{
				call(behaviour);
			}
			catch (System.Exception e)
			{
				Engine.LogException(e);
			}
		}
	}
}
