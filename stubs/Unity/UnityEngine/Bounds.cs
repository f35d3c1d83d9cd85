// Stand-in for UnityEngine.Bounds: an axis-aligned box by its centre and size.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Size;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Size = size;
		}

		/// <summary>
		/// Read-only here, unlike Unity's Bounds, whose center and size can be set.
		/// </summary>
		public Vector3 center { get { return m_Center; } }

		public Vector3 size { get { return m_Size; } }
	}
}
