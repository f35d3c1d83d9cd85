// Stand-in for UnityEngine.UI.Selectable: the base of the controls; whether it takes touches, itself and through the CanvasGroups above it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>Takes pointer down and up as Unity's does (so they stop at it, not at a parent), with nothing to show for them.</summary>
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		/// <summary>Interactable, and no enabled CanvasGroup at or above it says otherwise.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) { return false; }
			for (var t = transform; t != null; t = t.parent)
			{
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable) { return false; }
				}
			}
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData) { }

		public virtual void OnPointerUp(PointerEventData eventData) { }
	}
}
