// Stand-in for UnityEngine.UI.Dropdown: a choice among its options; a change raises onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] string m_Text = "";

			public OptionData() { }

			public OptionData(string text) { m_Text = text; }

			public string text
			{
				get { return m_Text; }
				set { m_Text = value; }
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value; }
		}

		public DropdownEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		/// <summary>The index of the chosen option, kept within the options.</summary>
		public int value
		{
			get { return m_Value; }
			// Compares after clamping: with the last option chosen, setting 9 raises nothing,
			// where Unity compares before clamping and raises again.
			set
			{
				var clamped = Mathf.Clamp(value, 0, m_Options.Count - 1);
				if (m_Options.Count == 0 || m_Value == clamped) { return; }
				m_Value = clamped;
				m_OnValueChanged.Invoke(m_Value);
			}
		}
	}
}
