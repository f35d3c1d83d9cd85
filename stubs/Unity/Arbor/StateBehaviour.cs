// Stand-in for Arbor.StateBehaviour: a script of a state, told by its ArborFSM when the state awakes, begins and ends.
using UnityEngine;

namespace Arbor
{
	/// <summary>
	/// A MonoBehaviour on the FSM's GameObject that belongs to one state. It is disabled while its state is not the
	/// current one (its coroutines keep running, as in Unity) and enabled while it is.
	/// </summary>
	public class StateBehaviour : MonoBehaviour
	{
		// set by the FSM when it wakes; not serialized, so a copy is bound to its own FSM
		internal ArborFSM m_StateMachine;
		internal State m_State;

		public StateBehaviour()
		{
			// as Arbor keeps them: disabled until their state begins
			enabled = false;
		}

		public ArborFSM stateMachine { get { return m_StateMachine; } }

		public State state { get { return m_State; } }

		/// <summary>Called once for each behaviour of each state when the FSM starts, before the start state begins.</summary>
		public virtual void OnStateAwake() { }

		/// <summary>Called when the state becomes the current one.</summary>
		public virtual void OnStateBegin() { }

		/// <summary>Called when the state stops being the current one.</summary>
		public virtual void OnStateEnd() { }

		/// <summary>Called each frame from the FSM's LateUpdate while the state is current and the behaviour enabled.</summary>
		public virtual void OnStateLateUpdate() { }

		/// <summary>Moves the FSM to the linked state, as ArborFSM.Transition(StateLink) does; false when the link leads nowhere.</summary>
		public bool Transition(StateLink nextStateLink)
		{
			return m_StateMachine != null && m_StateMachine.Transition(nextStateLink);
		}
	}
}
