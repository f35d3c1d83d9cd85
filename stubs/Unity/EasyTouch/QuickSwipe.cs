// Stand-in for HedgehogTeam.EasyTouch.QuickSwipe: raises onSwipeAction when a swipe ends while it is enabled.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace HedgehogTeam.EasyTouch
{
	/// <summary>
	/// Listens for EasyTouch's On_SwipeEnd while enabled and raises onSwipeAction with the gesture, which the scene table
	/// wires, e.g. "onSwipeAction": [ { "target": "@MyPage", "method": "SwipeEnd" } ].
	/// </summary>
	public class QuickSwipe : QuickBase
	{
		[Serializable] public class OnSwipeAction : UnityEvent<Gesture> { }

		public OnSwipeAction onSwipeAction = new OnSwipeAction();

		void OnEnable() { EasyTouch.On_SwipeEnd += SwipeEnd; }

		void OnDisable() { EasyTouch.On_SwipeEnd -= SwipeEnd; }

		void SwipeEnd(Gesture gesture) { onSwipeAction.Invoke(gesture); }
	}
}
