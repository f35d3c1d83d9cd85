// Stand-in for UnityEngine.Renderer: what draws an object; here it keeps its material and sorting.
namespace UnityEngine
{
	public class Renderer : Component
	{
		/// <summary>Hidden so that a scene build leaves it null; the getter makes one, as Unity does.</summary>
		[SerializeField, HideInInspector] Material m_Material;
		[SerializeField] int m_SortingOrder;
		[SerializeField] string m_SortingLayerName = "Default";

		/// <summary>The renderer's own material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (m_Material == null) { m_Material = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" }; }
				return m_Material;
			}
			set { m_Material = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}
	}
}
