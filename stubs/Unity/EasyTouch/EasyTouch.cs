// Stand-in for HedgehogTeam.EasyTouch.EasyTouch: the gesture events and the polled current gesture, fed by UnityStandIn.Gestures.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;

namespace HedgehogTeam.EasyTouch
{
	/// <summary>
	/// Nothing is touched here: the gestures are the ones UnityStandIn.Gestures makes. Each is raised at once on its
	/// static event (those the game subscribes) and queued for polling: <see cref="current"/> shows one queued gesture
	/// a frame, as EasyTouch does, and is null when none is left. It moves on after the scripts' Update, so each gesture is
	/// seen once by the coroutines of that frame and once by the Update of the next. Engine.Start clears the subscribers
	/// and the queue.
	/// </summary>
	public class EasyTouch
	{
		public enum EvtType
		{
			None,
			On_TouchStart,
			On_TouchDown,
			On_TouchUp,
			On_SimpleTap,
			On_DoubleTap,
			On_LongTapStart,
			On_DragStart,
			On_Drag,
			On_DragEnd,
			On_SwipeStart,
			On_Swipe,
			On_SwipeEnd,
			On_Pinch,
		}

		public enum SwipeDirection
		{
			None,
			Left,
			Right,
			Up,
			Down,
		}

		public delegate void DoubleTapHandler(Gesture gesture);
		public delegate void LongTapStartHandler(Gesture gesture);
		public delegate void SwipeStartHandler(Gesture gesture);
		public delegate void SwipeEndHandler(Gesture gesture);
		public delegate void PinchHandler(Gesture gesture);

		public static event DoubleTapHandler On_DoubleTap;
		public static event LongTapStartHandler On_LongTapStart;
		public static event SwipeStartHandler On_SwipeStart;
		public static event SwipeEndHandler On_SwipeEnd;
		public static event PinchHandler On_Pinch;

		static EasyTouch s_Instance;
		static readonly Queue<Gesture> s_Polled = new Queue<Gesture>();
		readonly List<Camera> m_Cameras = new List<Camera>();

		static EasyTouch()
		{
			Engine.Updating += NextPolled;
			Engine.Resetting += Reset;
		}

		/// <summary>The gesture of this frame for scripts that poll, or null.</summary>
		public static Gesture current { get; private set; }

		public static EasyTouch instance { get { return s_Instance ?? (s_Instance = new EasyTouch()); } }

		/// <summary>Whether gestures over Unity UI are detected; held only, since the stand-in's gestures name what they touch.</summary>
		public bool enableUIMode { get; set; } = true;

		public static void SetUICompatibily(bool value) { instance.enableUIMode = value; }

		/// <summary>Adds a camera to those that pick touched objects; held only.</summary>
		public static void AddCamera(Camera cam, bool guiCam)
		{
			if (cam != null && !instance.m_Cameras.Contains(cam)) { instance.m_Cameras.Add(cam); }
		}

		public static void RemoveCamera(Camera cam) { instance.m_Cameras.Remove(cam); }

		/// <summary>The camera added at that index, or null.</summary>
		public static Camera GetCamera(int index = 0)
		{
			return index >= 0 && index < instance.m_Cameras.Count ? instance.m_Cameras[index] : null;
		}

		/// <summary>Raises the gesture on its event, if the game listens for that one, and queues it for polling.</summary>
		internal static void Raise(Gesture gesture)
		{
			s_Polled.Enqueue(gesture);
			Delegate handlers = null;
			switch (gesture.type)
			{
				case EvtType.On_DoubleTap: handlers = On_DoubleTap; break;
				case EvtType.On_LongTapStart: handlers = On_LongTapStart; break;
				case EvtType.On_SwipeStart: handlers = On_SwipeStart; break;
				case EvtType.On_SwipeEnd: handlers = On_SwipeEnd; break;
				case EvtType.On_Pinch: handlers = On_Pinch; break;
			}
			if (handlers == null) { return; }
			foreach (var handler in handlers.GetInvocationList())
			{
				try
				{
					handler.DynamicInvoke(gesture);
				}
				catch (System.Reflection.TargetInvocationException e)
				{
					Engine.LogException(e.InnerException ?? e);
				}
			}
		}

		static void NextPolled()
		{
			current = s_Polled.Count > 0 ? s_Polled.Dequeue() : null;
		}

		static void Reset()
		{
			On_DoubleTap = null;
			On_LongTapStart = null;
			On_SwipeStart = null;
			On_SwipeEnd = null;
			On_Pinch = null;
			s_Polled.Clear();
			current = null;
			s_Instance = null;
		}
	}
}
