// Stand-in for UnityEngine.UI.ToggleGroup: of its toggles, at most one is on (exactly one unless allowSwitchOff).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[DisallowMultipleComponent]
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		/// <summary>Whether all of its toggles may be off.</summary>
		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		internal void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle)) { m_Toggles.Add(toggle); }
		}

		internal void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

		/// <summary>Turns off the others, raising their onValueChanged.</summary>
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (var other in m_Toggles.ToArray())
			{
				if (other != toggle) { other.isOn = false; }
			}
		}

		internal bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }

		/// <summary>As Unity does when it starts: one toggle on if none may be off, and never more than one.</summary>
		protected virtual void Start()
		{
			if (!m_AllowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0) { m_Toggles[0].isOn = true; }
			var on = m_Toggles.Where(t => t.isOn).ToArray();
			foreach (var toggle in on.Skip(1)) { toggle.isOn = false; }
		}
	}
}
