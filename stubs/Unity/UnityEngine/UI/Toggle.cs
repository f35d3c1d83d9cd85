// Stand-in for UnityEngine.UI.Toggle: an on/off switch, alone or in a ToggleGroup; a click flips it and onValueChanged tells.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		/// <summary>Hidden so that a scene build leaves a toggle without a group rather than giving it a blank one of its own.</summary>
		[SerializeField, HideInInspector] ToggleGroup m_Group;
		[SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>Setting it raises onValueChanged when it changes. In a group, turning it on turns the others off, and the last one on stays on unless the group allows switching off.</summary>
		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value); }
		}

		void Set(bool value)
		{
			if (m_IsOn == value) { return; }
			m_IsOn = value;
			if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			m_OnValueChanged.Invoke(m_IsOn);
		}

		/// <summary>The group it belongs to; joining while on turns the group's others off.</summary>
		public ToggleGroup group
		{
			get { return m_Group; }
			set { SetToggleGroup(value); }
		}

		void SetToggleGroup(ToggleGroup newGroup)
		{
			if (m_Group != null) { m_Group.UnregisterToggle(this); }
			m_Group = newGroup;
			if (newGroup == null || !IsActive()) { return; }
			newGroup.RegisterToggle(this);
			if (m_IsOn) { newGroup.NotifyToggleOn(this); }
		}

		protected virtual void OnEnable() { SetToggleGroup(m_Group); }

		protected virtual void OnDisable()
		{
			if (m_Group != null) { m_Group.UnregisterToggle(this); }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) { return; }
			isOn = !isOn;
		}
	}
}
