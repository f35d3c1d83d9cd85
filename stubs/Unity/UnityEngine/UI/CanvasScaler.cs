// Stand-in for UnityEngine.UI.CanvasScaler: keeps the reference resolution the canvas is laid out for.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

		public Vector2 referenceResolution
		{
			get { return m_ReferenceResolution; }
			set { m_ReferenceResolution = value; }
		}
	}
}
