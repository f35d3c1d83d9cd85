// Stand-in for HedgehogTeam.EasyTouch.QuickDrag: an object the finger drags, raising onDragStart / onDrag / onDragEnd.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace HedgehogTeam.EasyTouch
{
	/// <summary>
	/// UnityStandIn.Gestures.Drag on this object moves it by the finger's movement along <see cref="QuickBase.axesAction"/>
	/// (in screen pixels: plain for an overlay canvas) and raises the events, which the scene table wires, e.g.
	/// "onDrag": [ { "target": "@Camera:PinchCamera", "method": "OnDrag" } ].
	/// </summary>
	public class QuickDrag : QuickBase
	{
		[Serializable] public class OnDragStart : UnityEvent<Gesture> { }
		[Serializable] public class OnDrag : UnityEvent<Gesture> { }
		[Serializable] public class OnDragEnd : UnityEvent<Gesture> { }

		public OnDragStart onDragStart = new OnDragStart();
		public OnDrag onDrag = new OnDrag();
		public OnDragEnd onDragEnd = new OnDragEnd();

		internal void DragStart(Gesture gesture) { onDragStart.Invoke(gesture); }

		internal void Drag(Gesture gesture)
		{
			var move = gesture.deltaPosition;
			if (axesAction == AffectedAxesAction.X) { move.y = 0f; }
			if (axesAction == AffectedAxesAction.Y) { move.x = 0f; }
			transform.position += (Vector3)move;
			onDrag.Invoke(gesture);
		}

		internal void DragEnd(Gesture gesture) { onDragEnd.Invoke(gesture); }
	}
}
