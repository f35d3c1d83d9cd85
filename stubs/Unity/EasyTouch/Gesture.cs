// Stand-in for HedgehogTeam.EasyTouch.Gesture: what one gesture step carries (kind, screen position, movement, swipe, pinch, what it touched).
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
	/// <summary>Positions are screen pixels, y up. The touched object is named by whoever makes the gesture, since nothing is picked by rays.</summary>
	public class Gesture
	{
		public EasyTouch.EvtType type;
		public Vector2 position;
		/// <summary>The movement since the previous step.</summary>
		public Vector2 deltaPosition;
		public EasyTouch.SwipeDirection swipe;
		/// <summary>How much the two fingers moved apart since the previous step (negative when they close).</summary>
		public float deltaPinch;
		/// <summary>The scene object touched (one without a RectTransform), or null.</summary>
		public GameObject pickedObject;
		/// <summary>The UI element touched (one with a RectTransform), or null.</summary>
		public GameObject pickedUIElement;

		public Gesture GetGesture() { return this; }

		public GameObject GetCurrentPickedObject(bool twoFinger = false) { return pickedObject; }

		public bool IsOverUIElement() { return pickedUIElement != null; }
	}
}
