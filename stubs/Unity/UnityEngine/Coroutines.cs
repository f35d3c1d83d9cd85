// Stand-in for Unity's coroutines and what they yield: Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitUntil, WaitWhile, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>A running coroutine; a coroutine that yields it waits until it has finished.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Waiting;
		internal int m_WaitFrame;
		internal float m_WaitTime;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A yield that waits while keepWaiting is true, checked once a frame.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }

		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }

		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	/// <summary>Work that ends in a later frame (a scene load, an unload, a web request).</summary>
	public class AsyncOperation : YieldInstruction
	{
		bool m_IsDone;

		public bool isDone { get { Settle(); return m_IsDone; } }

		/// <summary>Lets work that runs outside the frame loop (a web request) finish before it is looked at, so runs repeat.</summary>
		internal virtual void Settle() { }

		internal void Complete()
		{
			if (m_IsDone) { return; }
			m_IsDone = true;
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.FrameStep; } }

		public static float time { get { return Engine.Frame * Engine.FrameStep; } }

		public static float realtimeSinceStartup { get { return time; } }
	}
}
