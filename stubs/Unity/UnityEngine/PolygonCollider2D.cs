// Stand-in for UnityEngine.PolygonCollider2D: a polygon through the given points, moved by the offset.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class PolygonCollider2D : Collider2D
	{
		/// <summary>The corners in local space, in order; a new collider has none, so it holds no point until they are set.</summary>
		[SerializeField] Vector2[] m_Points = new Vector2[0];

		public Vector2[] points
		{
			get { return (Vector2[])m_Points.Clone(); }
			set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		/// <summary>The even-odd rule: a point is inside when a ray from it crosses the edges an odd number of times.</summary>
		internal override bool ContainsLocal(Vector2 point)
		{
			bool inside = false;
			for (int i = 0, j = m_Points.Length - 1; i < m_Points.Length; j = i++)
			{
				Vector2 a = m_Points[i], b = m_Points[j];
				if ((a.y > point.y) != (b.y > point.y) && point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x) { inside = !inside; }
			}
			return inside;
		}

		internal override IEnumerable<Vector2> LocalOutline() { return m_Points; }
	}
}
