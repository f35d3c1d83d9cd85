// Stand-in for the pointer handler interfaces of UnityEngine.EventSystems: what UnityStandIn.Pointer calls on the touched object.
namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}
}
