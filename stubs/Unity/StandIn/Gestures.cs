// Stand-in for the phone's touch screen: makes the EasyTouch gestures the game listens for, for the player and the tests.
using System;
using HedgehogTeam.EasyTouch;
using UnityEngine;

namespace UnityStandIn
{
	/// <summary>
	/// Each call is one finger's whole gesture. The gestures the game subscribes to are
	/// raised at once; every step is also queued for EasyTouch.current, one a frame, so scripts that poll see it over the
	/// next frames (tick a few). Positions are screen pixels, y up. What the finger touches is named by the caller: an
	/// object with a RectTransform is the gesture's pickedUIElement, another its pickedObject.
	/// </summary>
	public static class Gestures
	{
		const int Steps = 4;

		static Vector2 ScreenCenter { get { return new Vector2(Screen.width / 2f, Screen.height / 2f); } }

		/// <summary>A short tap: TouchStart, TouchDown, SimpleTap, TouchUp.</summary>
		public static void Tap(Vector2 position, GameObject picked = null)
		{
			Press(position, picked, EasyTouch.EvtType.On_SimpleTap);
		}

		/// <summary>A held finger: TouchStart, TouchDown, LongTapStart (raises On_LongTapStart), TouchUp.</summary>
		public static void LongTap(Vector2 position, GameObject picked = null)
		{
			Press(position, picked, EasyTouch.EvtType.On_LongTapStart);
		}

		/// <summary>
		/// A swipe from the middle of the screen, length pixels towards the direction: TouchStart, TouchDown, SwipeStart
		/// (raises On_SwipeStart), Swipe in four steps, SwipeEnd (raises On_SwipeEnd), TouchUp; each carries the direction.
		/// </summary>
		public static void Swipe(EasyTouch.SwipeDirection direction, float length = 200f)
		{
			var way = direction == EasyTouch.SwipeDirection.Left ? new Vector2(-1f, 0f) : direction == EasyTouch.SwipeDirection.Right ? new Vector2(1f, 0f)
				: direction == EasyTouch.SwipeDirection.Up ? new Vector2(0f, 1f) : direction == EasyTouch.SwipeDirection.Down ? new Vector2(0f, -1f) : new Vector2(0f, 0f);
			var position = ScreenCenter;
			var step = way * (length / Steps);
			Raise(Make(EasyTouch.EvtType.On_TouchStart, position, null));
			Raise(Make(EasyTouch.EvtType.On_TouchDown, position, null));
			Raise(Make(EasyTouch.EvtType.On_SwipeStart, position, null), direction);
			for (int i = 0; i < Steps; i++)
			{
				position += step;
				var swipe = Make(EasyTouch.EvtType.On_Swipe, position, null);
				swipe.deltaPosition = step;
				Raise(swipe, direction);
			}
			Raise(Make(EasyTouch.EvtType.On_SwipeEnd, position, null), direction);
			Raise(Make(EasyTouch.EvtType.On_TouchUp, position, null), direction);
		}

		/// <summary>
		/// A drag that starts on the object, moving by delta in four steps: TouchStart, TouchDown, DragStart, Drag ..., DragEnd,
		/// TouchUp. The QuickDrag components on the object move it and raise their onDragStart / onDrag / onDragEnd.
		/// </summary>
		public static void Drag(GameObject picked, Vector2 delta)
		{
			if (picked == null) { throw new ArgumentNullException(nameof(picked)); }
			var drags = picked.GetComponents<QuickDrag>();
			Vector2 position = picked.transform.position;
			var step = delta / Steps;
			Raise(Make(EasyTouch.EvtType.On_TouchStart, position, picked));
			Raise(Make(EasyTouch.EvtType.On_TouchDown, position, picked));
			var start = Make(EasyTouch.EvtType.On_DragStart, position, picked);
			Raise(start);
			Send(drags, d => d.DragStart(start));
			for (int i = 0; i < Steps; i++)
			{
				position += step;
				var drag = Make(EasyTouch.EvtType.On_Drag, position, picked);
				drag.deltaPosition = step;
				Raise(drag);
				Send(drags, d => d.Drag(drag));
			}
			var end = Make(EasyTouch.EvtType.On_DragEnd, position, picked);
			Raise(end);
			Send(drags, d => d.DragEnd(end));
			Raise(Make(EasyTouch.EvtType.On_TouchUp, position, picked));
		}

		static void Press(Vector2 position, GameObject picked, EasyTouch.EvtType gesture)
		{
			Raise(Make(EasyTouch.EvtType.On_TouchStart, position, picked));
			Raise(Make(EasyTouch.EvtType.On_TouchDown, position, picked));
			Raise(Make(gesture, position, picked));
			Raise(Make(EasyTouch.EvtType.On_TouchUp, position, picked));
		}

		static Gesture Make(EasyTouch.EvtType type, Vector2 position, GameObject picked)
		{
			var gesture = new Gesture { type = type, position = position };
			if (picked != null && picked.transform is RectTransform) { gesture.pickedUIElement = picked; }
			else { gesture.pickedObject = picked; }
			return gesture;
		}

		static void Raise(Gesture gesture, EasyTouch.SwipeDirection swipe = EasyTouch.SwipeDirection.None)
		{
			gesture.swipe = swipe;
			EasyTouch.Raise(gesture);
		}

		/// <summary>Calls the enabled QuickDrags, logging what their listeners throw, as Unity does.</summary>
		static void Send(QuickDrag[] drags, Action<QuickDrag> call)
		{
			foreach (var drag in drags)
			{
				if (drag == null || !drag.isActiveAndEnabled) { continue; }
				try
				{
					call(drag);
				}
				catch (Exception e)
				{
					Engine.LogException(e);
				}
			}
		}
	}
}
