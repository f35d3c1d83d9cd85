// Stand-in for UnityEngine.Canvas and CanvasGroup: the root of a UI and a group that fades it or stops its touches; nothing is drawn.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		[SerializeField] int m_SortingOrder;
		/// <summary>Hidden so that a scene build leaves it null (a screen space overlay canvas) rather than giving it a blank camera.</summary>
		[SerializeField, HideInInspector] Camera m_Camera;

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}

		/// <summary>The camera a screen space camera canvas is seen through; null for an overlay canvas.</summary>
		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;

		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		/// <summary>False: the Selectables under it take no touch.</summary>
		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		/// <summary>False: touches pass through everything under it.</summary>
		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}
	}
}
