// Stand-in for UnityEngine.Rendering.SortingGroup: keeps the order its group of renderers would be drawn in.
namespace UnityEngine.Rendering
{
	public sealed class SortingGroup : Behaviour
	{
		[SerializeField] int m_SortingOrder;

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}
	}
}
