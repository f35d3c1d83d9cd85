// Stand-in for UnityEngine.BoxCollider2D: a rectangle of the given size round the offset.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		/// <summary>
		/// Unlike Unity's, this box has no edgeRadius to round and enlarge it.
		/// </summary>
		internal override bool ContainsLocal(Vector2 point)
		{
			return Mathf.Abs(point.x) <= Mathf.Abs(m_Size.x) / 2f && Mathf.Abs(point.y) <= Mathf.Abs(m_Size.y) / 2f;
		}

		internal override IEnumerable<Vector2> LocalOutline()
		{
			var half = m_Size / 2f;
			yield return new Vector2(-half.x, -half.y);
			yield return new Vector2(half.x, -half.y);
			yield return new Vector2(half.x, half.y);
			yield return new Vector2(-half.x, half.y);
		}
	}
}
