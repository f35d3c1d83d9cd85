// Stand-in for UnityEngine.LineRenderer: keeps the line it would draw, its points, widths and colours.
namespace UnityEngine
{
	public sealed class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = new Vector3[0];
		[SerializeField] float m_StartWidth = 1f;
		[SerializeField] float m_EndWidth = 1f;
		[SerializeField] Color m_StartColor = Color.white;
		[SerializeField] Color m_EndColor = Color.white;

		public float startWidth
		{
			get { return m_StartWidth; }
			set { m_StartWidth = value; }
		}

		public float endWidth
		{
			get { return m_EndWidth; }
			set { m_EndWidth = value; }
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		public Color endColor
		{
			get { return m_EndColor; }
			set { m_EndColor = value; }
		}

		/// <summary>
		/// Only the given array is kept, all of it; Unity's SetPositions writes only as many points
		/// as positionCount allows.
		/// </summary>
		public void SetPositions(Vector3[] positions) { m_Positions = (Vector3[])positions.Clone(); }
	}
}
