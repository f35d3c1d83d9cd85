// Stand-in for Arbor.StateLink: a behaviour's serialized link to the state it transitions to.
using System;

namespace Arbor
{
	/// <summary>The state a link leads to, by its ID; 0 leads nowhere. In the scene table: { "stateID": 2 }. The move is taken in
	/// the machine's LateUpdate, unless the link is marked "immediateTransition": true.</summary>
	[Serializable]
	public class StateLink
	{
		public int stateID;
		public bool immediateTransition;
	}
}
