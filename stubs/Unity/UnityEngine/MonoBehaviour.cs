// Stand-in for UnityEngine.MonoBehaviour: a script whose messages (Awake, Start, Update ...) the frame loop calls by reflection.
using System;
using System.Collections;
using UnityStandIn;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// where the frame loop stands with this script
		internal bool m_Awoken;
		internal bool m_OnEnableCalled;
		internal bool m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = Engine.InvokeMethod(this, methodName, value) as IEnumerator;
			return routine == null ? null : Engine.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }

		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
	}
}
