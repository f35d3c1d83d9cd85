// Stand-in for UnityEngine.UI.ScrollRect: a drag moves its content inside its own rectangle (the view), kept in bounds unless Unrestricted.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// The content moves as the finger does, on the axes that scroll. With Elastic or Clamped movement it stays in the view
	/// (Elastic springs back when the finger lifts, Clamped never leaves). There is no fling: the finger stops before it lifts,
	/// so velocity is the drag's speed while dragging and zero after.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic,
			Clamped,
		}

		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;

		Vector2 m_Velocity;
		bool m_Dragging;
		Vector2 m_PointerStartPosition;
		Vector2 m_ContentStartPosition;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public MovementType movementType
		{
			get { return m_MovementType; }
			set { m_MovementType = value; }
		}

		/// <summary>How fast the content moves, in units a second.</summary>
		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public void StopMovement() { m_Velocity = Vector2.zero; }

		RectTransform viewRect { get { return transform as RectTransform; } }

		/// <summary>The content's lower left corner and its size, in the view's space.</summary>
		Rect ContentBounds()
		{
			var corner = (Vector2)viewRect.InverseTransformPoint(m_Content.position) + new Vector2(m_Content.rect.xMin, m_Content.rect.yMin);
			return new Rect(corner.x, corner.y, m_Content.rect.width, m_Content.rect.height);
		}

		/// <summary>As Unity's: 0 shows the left of the content, 1 the right; a content no wider than the view is at 0 or 1.</summary>
		public float horizontalNormalizedPosition
		{
			get { return GetNormalizedPosition(false); }
			set { SetNormalizedPosition(value, false); }
		}

		/// <summary>As Unity's: 0 shows the bottom of the content, 1 the top; a content no taller than the view is at 0 or 1.</summary>
		public float verticalNormalizedPosition
		{
			get { return GetNormalizedPosition(true); }
			set { SetNormalizedPosition(value, true); }
		}

		float GetNormalizedPosition(bool vertical)
		{
			if (m_Content == null) { return 0f; }
			var view = viewRect.rect;
			var bounds = ContentBounds();
			float viewMin = vertical ? view.yMin : view.xMin, viewSize = vertical ? view.height : view.width;
			float contentMin = vertical ? bounds.yMin : bounds.xMin, contentSize = vertical ? bounds.height : bounds.width;
			if (contentSize <= viewSize) { return viewMin > contentMin ? 1f : 0f; }
			return (viewMin - contentMin) / (contentSize - viewSize);
		}

		void SetNormalizedPosition(float value, bool vertical)
		{
			if (m_Content == null) { return; }
			var view = viewRect.rect;
			var bounds = ContentBounds();
			float viewMin = vertical ? view.yMin : view.xMin, viewSize = vertical ? view.height : view.width;
			float contentMin = vertical ? bounds.yMin : bounds.xMin, contentSize = vertical ? bounds.height : bounds.width;
			float move = viewMin - Mathf.Clamp01(value) * (contentSize - viewSize) - contentMin;
			MoveContent(vertical ? new Vector2(0f, move) : new Vector2(move, 0f));
			m_Velocity = Vector2.zero;
		}

		void MoveContent(Vector2 offset)
		{
			if (offset == Vector2.zero) { return; }
			m_Content.localPosition += new Vector3(offset.x, offset.y, 0f);
		}

		/// <summary>How far the content must move to stay in the view (Unity's CalculateOffset); a content smaller than the view sits at its pivot.</summary>
		Vector2 OffsetIntoView()
		{
			if (m_MovementType == MovementType.Unrestricted) { return Vector2.zero; }
			var view = viewRect.rect;
			var bounds = ContentBounds();
			return new Vector2(
				m_Horizontal ? AxisOffset(bounds.xMin, bounds.width, m_Content.pivot.x, view.xMin, view.width) : 0f,
				m_Vertical ? AxisOffset(bounds.yMin, bounds.height, m_Content.pivot.y, view.yMin, view.height) : 0f);
		}

		static float AxisOffset(float contentMin, float contentSize, float pivot, float viewMin, float viewSize)
		{
			if (contentSize < viewSize)
			{
				contentMin -= (viewSize - contentSize) * pivot;
				contentSize = viewSize;
			}
			float minOffset = viewMin - contentMin;
			float maxOffset = viewMin + viewSize - (contentMin + contentSize);
			if (minOffset < -0.001f) { return minOffset; }
			if (maxOffset > 0.001f) { return maxOffset; }
			return 0f;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive() || m_Content == null) { return; }
			m_Dragging = true;
			m_PointerStartPosition = eventData.position;
			m_ContentStartPosition = m_Content.localPosition;
			m_Velocity = Vector2.zero;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || !IsActive() || m_Content == null) { return; }
			var moved = eventData.position - m_PointerStartPosition;
			var target = m_ContentStartPosition + new Vector2(m_Horizontal ? moved.x : 0f, m_Vertical ? moved.y : 0f);
			var before = (Vector2)m_Content.localPosition;
			MoveContent(target - before);
			if (m_MovementType == MovementType.Clamped) { MoveContent(OffsetIntoView()); }
			m_Velocity = ((Vector2)m_Content.localPosition - before) / Time.deltaTime;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (!m_Dragging) { return; }
			m_Dragging = false;
			m_Velocity = Vector2.zero;
			if (m_Content != null) { MoveContent(OffsetIntoView()); }
		}
	}
}
