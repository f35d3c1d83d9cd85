// Stand-in for UnityEngine.RectTransformUtility: screen points to and from the UI, through the canvas camera (orthographic) or none (overlay).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		/// <summary>A world point on the screen, in pixels; with no camera (an overlay canvas) world and screen are the same.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
		}

		/// <summary>Where a screen point falls in the rectangle's own space: the camera's ray meets the rectangle's plane. False when it never does.</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			var origin = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			var direction = cam == null ? new Vector3(0f, 0f, 1f) : cam.transform.rotation * new Vector3(0f, 0f, 1f);
			var normal = rect.rotation * new Vector3(0f, 0f, 1f);
			float facing = Dot(direction, normal);
			if (Mathf.Abs(facing) < 1e-6f) { return false; }
			// A plane behind the origin still counts here; Unity then returns false.
			var world = origin + direction * (Dot(rect.position - origin, normal) / facing);
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}

		static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
	}
}
