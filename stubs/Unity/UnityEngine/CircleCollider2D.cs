// Stand-in for UnityEngine.CircleCollider2D: a circle of the given radius round the offset.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		internal override bool ContainsLocal(Vector2 point) { return point.magnitude <= m_Radius; }

		internal override IEnumerable<Vector2> LocalOutline()
		{
			yield return new Vector2(-m_Radius, -m_Radius);
			yield return new Vector2(m_Radius, m_Radius);
		}
	}
}
