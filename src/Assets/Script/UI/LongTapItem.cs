/*
 * Tells a tap from a long press on a UI element. A pointer down that is not a drag starts a timer.
 * If the timer reaches m_LongTimer in Update, the long-click event fires and pressed is cleared. A
 * release before that fires the click event. Both events play the OK sound, and releasing during a
 * drag cancels without firing either.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace GameSystem.UI
{
    public class LongTapItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
        [SerializeField]
		private float m_NowTime;
		[SerializeField]
		public UnityEvent onClickAction = new UnityEvent();
		[SerializeField]
		public UnityEvent onLongClickAction = new UnityEvent();
		[SerializeField]
		public float m_ClockTimer = 0.2f;
		[SerializeField]
		public float m_LongTimer = 0.6f;

		/// <summary> OnPointerDown時にtrue</summary>
		public bool pressed { get; private set; }

		private void Update()
		{
			if (pressed)
			{
				m_NowTime += Time.deltaTime;
				if (m_NowTime >= m_LongTimer)
				{
					m_NowTime = 0;
					// Clearing pressed here stops the following OnPointerUp from also firing a
					// click.
					pressed = false;
					Game.Audios.PlaySe(Game.Audios.Se.OK);
					onLongClickAction.Invoke();
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (!eventData.dragging)
			{
				pressed = true;
			}
			else
			{
				pressed = false;
			}
			// Every press restarts timing from zero, including one that starts as a drag.
			m_NowTime = 0f;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (pressed && !eventData.dragging)
			{
				pressed = false;
				m_NowTime = 0f;
				Game.Audios.PlaySe(Game.Audios.Se.OK);
				onClickAction.Invoke();
			}
			else if (pressed && eventData.dragging)
			{
				// A release during a drag cancels the press without firing any event.
				pressed = false;
				m_NowTime = 0f;
			}
		}
	}
}
