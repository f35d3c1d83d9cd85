// Stand-in for UnityEngine.EventSystems.PointerEventData: what a touch tells its handlers.
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		internal PointerEventData(Vector2 position) { this.position = position; }

		/// <summary>Where the finger is on the screen, in pixels.</summary>
		public Vector2 position { get; set; }

		/// <summary>Whether the finger is dragging (between begin drag and end drag).</summary>
		public bool dragging { get; set; }
	}
}
