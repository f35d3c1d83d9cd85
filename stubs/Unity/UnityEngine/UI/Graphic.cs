// Stand-in for UnityEngine.UI.Graphic: the base of what the UI shows (Text, Image, RawImage); keeps its color, draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}
}
