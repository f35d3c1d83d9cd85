// Stand-in for the phone's touch screen: taps, presses, drags and typing on the UI, routed to the handlers as Unity's EventSystem does.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandIn
{
	/// <summary>
	/// Touches an object, as the player's finger would. Each event goes to the components of the touched object that
	/// handle it or, if none does, to those of the nearest parent that does (Unity's ExecuteEvents.ExecuteHierarchy); the
	/// click goes to the object that took the pointer down. An inactive object, or one under a CanvasGroup that is not
	/// interactable or does not block raycasts, takes no touch; nor does a Selectable that is not interactable. Each call
	/// says whether something took the touch. A handler's exception is logged, as Unity does.
	/// </summary>
	public static class Pointer
	{
		static GameObject s_Pressed;

		static Pointer() { Engine.Resetting += () => s_Pressed = null; }

		/// <summary>Pointer down, up and click.</summary>
		public static bool Tap(GameObject target)
		{
			if (!Press(target)) { return false; }
			Release(target);
			return true;
		}

		/// <summary>Pointer down, held until Release; the caller ticks frames between, for a long press.</summary>
		public static bool Press(GameObject target)
		{
			s_Pressed = null;
			if (!Touchable(target)) { return false; }
			var down = Handler<IPointerDownHandler>(target);
			var pressed = down ?? Handler<IPointerClickHandler>(target);
			if (pressed == null || !Interactable(pressed)) { return false; }
			s_Pressed = pressed;
			if (down != null) { Execute<IPointerDownHandler>(down, h => h.OnPointerDown(new PointerEventData(ScreenPosition(target)))); }
			return true;
		}

		/// <summary>Pointer up on what took the down; a click too when the finger lifts over what it went down on.</summary>
		public static bool Release(GameObject target)
		{
			var pressed = s_Pressed;
			s_Pressed = null;
			if (pressed == null) { return false; }
			var data = new PointerEventData(ScreenPosition(target));
			Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
			if (Touchable(target) && Handler<IPointerClickHandler>(target) == pressed)
			{
				Execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
			}
			return true;
		}

		/// <summary>A swipe: down, begin drag, drag by delta (in screen pixels), up (no click), end drag.</summary>
		public static bool Drag(GameObject target, Vector2 delta)
		{
			if (!Touchable(target)) { return false; }
			var dragged = Handler<IDragHandler>(target);
			if (dragged == null) { return false; }
			Press(target);
			var pressed = s_Pressed;
			s_Pressed = null;
			var data = new PointerEventData(ScreenPosition(target));
			Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
			data.dragging = true;
			if (pressed != null && pressed != dragged)
			{
				Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
				pressed = null;
			}
			data.position += delta;
			Execute<IDragHandler>(dragged, h => h.OnDrag(data));
			if (pressed != null) { Execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data)); }
			Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
			return true;
		}

		/// <summary>Types into an input field: its text is cleared, then each character goes through onValidateInput and the character limit (raising onValueChanged), then onEndEdit.</summary>
		public static bool Type(InputField field, string text)
		{
			if (field == null || !Touchable(field.gameObject) || !field.IsActive() || !field.IsInteractable()) { return false; }
			field.text = "";
			foreach (var c in text ?? "") { field.Append(c); }
			field.EndEdit();
			return true;
		}

		/// <summary>Moves a slider's handle to a value (kept in its range): onValueChanged tells the change.</summary>
		public static bool Slide(Slider slider, float value)
		{
			if (slider == null || !Touchable(slider.gameObject) || !slider.IsActive() || !slider.IsInteractable()) { return false; }
			slider.value = value;
			return true;
		}

		/// <summary>Alive, shown, and under no CanvasGroup that lets touches through or refuses them.</summary>
		static bool Touchable(GameObject target)
		{
			if (target == null || !Engine.IsLive(target) || !target.activeInHierarchy) { return false; }
			for (var t = target.transform; t != null; t = t.parent)
			{
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && (!group.interactable || !group.blocksRaycasts)) { return false; }
				}
			}
			return true;
		}

		static bool Interactable(GameObject handler)
		{
			var selectable = handler.GetComponent<Selectable>();
			return selectable == null || selectable.IsInteractable();
		}

		/// <summary>Where the object is on the screen: through its canvas's camera, or as it stands on an overlay canvas.</summary>
		static Vector2 ScreenPosition(GameObject target)
		{
			var canvas = target.GetComponentInParent<Canvas>();
			return RectTransformUtility.WorldToScreenPoint(canvas != null ? canvas.worldCamera : null, target.transform.position);
		}

		/// <summary>The object or nearest parent with an enabled component handling T (Unity's ExecuteEvents.GetEventHandler).</summary>
		static GameObject Handler<T>(GameObject target) where T : class
		{
			for (var t = target.transform; t != null; t = t.parent)
			{
				foreach (var component in t.GetComponents<T>())
				{
					if (Receives(component)) { return t.gameObject; }
				}
			}
			return null;
		}

		static bool Receives(object component)
		{
			var behaviour = component as Behaviour;
			return behaviour != null ? behaviour.isActiveAndEnabled : !((UnityEngine.Object)component).m_Destroyed;
		}

		static void Execute<T>(GameObject go, Action<T> call) where T : class
		{
			if (go == null) { return; }
			foreach (var handler in go.GetComponents<T>())
			{
				if (!Receives(handler)) { continue; }
				try
				{
					call(handler);
				}
				catch (Exception e)
				{
					Engine.LogException(e);
				}
			}
		}
	}
}
