// Stand-in for UnityEngine.Input: the touch settings the game sets; touches themselves come as EasyTouch gestures (UnityStandIn.Gestures).
using UnityStandIn;

namespace UnityEngine
{
	public static class Input
	{
		static Input()
		{
			Engine.Resetting += () => multiTouchEnabled = true;
		}

		/// <summary>Held only; true at start, as on a phone.</summary>
		public static bool multiTouchEnabled { get; set; } = true;
	}
}
