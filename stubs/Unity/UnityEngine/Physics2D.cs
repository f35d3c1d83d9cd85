// Stand-in for UnityEngine.Physics2D: finds the enabled 2D colliders of the loaded scenes that hold a point.
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
	public static class Physics2D
	{
		/// <summary>Every layer but "Ignore Raycast".</summary>
		public const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>The collider holding the point with the lowest z, or null.</summary>
		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
		{
			return Overlapping(point, layerMask, minDepth, maxDepth).FirstOrDefault();
		}

		/// <summary>Every collider holding the point, by increasing z.</summary>
		public static Collider2D[] OverlapPointAll(Vector2 point)
		{
			return Overlapping(point, DefaultRaycastLayers, float.NegativeInfinity, float.PositiveInfinity);
		}

		static Collider2D[] Overlapping(Vector2 point, int layerMask, float minDepth, float maxDepth)
		{
			return Engine.FindObjects(typeof(Collider2D), false).Cast<Collider2D>()
				.Where(c => c.enabled && InMask(c.gameObject.layer, layerMask))
				.Where(c => c.transform.position.z >= minDepth && c.transform.position.z <= maxDepth && c.OverlapPoint(point))
				.OrderBy(c => c.transform.position.z)
				.ToArray();
		}

		static bool InMask(int layer, int layerMask) { return layer >= 0 && layer < 32 && (layerMask & (1 << layer)) != 0; }
	}
}
