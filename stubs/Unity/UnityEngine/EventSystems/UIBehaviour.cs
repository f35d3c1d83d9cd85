// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components, a MonoBehaviour.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		/// <summary>Whether the component is enabled on an active object.</summary>
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}
