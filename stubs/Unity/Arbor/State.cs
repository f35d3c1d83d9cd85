// Stand-in for Arbor.State: a state of an ArborFSM, with its ID, name and behaviours.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Arbor
{
	/// <summary>
	/// A state as the FSM serializes it: its ID, its name and its behaviours (StateBehaviour components on the FSM's own
	/// GameObject). In the scene table: { "m_StateID": 1, "m_Name": "Title", "m_Behaviours": [ { "$type": ..., fields } ] }.
	/// </summary>
	[Serializable]
	public class State
	{
		[SerializeField] int m_StateID;
		[SerializeField] string m_Name;
		[SerializeField] List<StateBehaviour> m_Behaviours = new List<StateBehaviour>();

		internal int stateID { get { return m_StateID; } }

		public string name { get { return m_Name; } }

		internal List<StateBehaviour> behaviours { get { return m_Behaviours; } }

		/// <summary>The first behaviour of the state that is a T, or null.</summary>
		public T GetBehaviour<T>() where T : StateBehaviour
		{
			foreach (var behaviour in m_Behaviours)
			{
				var found = behaviour as T;
				if (found != null) { return found; }
			}
			return null;
		}
	}
}
