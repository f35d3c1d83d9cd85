// Stand-in for UnityEngine.UI.InputField: keeps its text, validated and limited as Unity does, raising onValueChanged; typing ends with onEndEdit.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		/// <summary>Checks a typed character: returns it, another one, or '\0' to drop it.</summary>
		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		/// <summary>The most characters it takes; 0 is no limit.</summary>
		[SerializeField] int m_CharacterLimit;
		[SerializeField] Graphic m_Placeholder;
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

		public OnValidateInput onValidateInput { get; set; }

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		/// <summary>What shows while the text is empty.</summary>
		public Graphic placeholder
		{
			get { return m_Placeholder; }
			set { m_Placeholder = value; }
		}

		/// <summary>As in Unity: a new text goes through onValidateInput character by character and is cut at the character limit; a change raises onValueChanged.</summary>
		public string text
		{
			get { return m_Text; }
			set
			{
				value = (value ?? "").Replace("\0", "");
				string result;
				if (onValidateInput != null)
				{
					result = "";
					int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
					for (int i = 0; i < count; i++)
					{
						char c = onValidateInput(result, result.Length, value[i]);
						if (c != '\0') { result += c; }
					}
				}
				else
				{
					result = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
				}
				if (result == m_Text) { return; }
				m_Text = result;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		/// <summary>As Unity's default input field has, a blank one gets a Placeholder text of its own.</summary>
		protected virtual void Awake()
		{
			if (m_Placeholder != null) { return; }
			var child = new GameObject("Placeholder");
			child.transform.SetParent(transform, false);
			m_Placeholder = child.AddComponent<Text>();
		}

		/// <summary>A typed character: through onValidateInput, then added unless the limit is reached.</summary>
		internal void Append(char c)
		{
			if (onValidateInput != null) { c = onValidateInput(m_Text, m_Text.Length, c); }
			if (c == '\0' || (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit)) { return; }
			m_Text += c;
			m_OnValueChanged.Invoke(m_Text);
		}

		/// <summary>The keyboard closes: onEndEdit with the text.</summary>
		internal void EndEdit() { m_OnEndEdit.Invoke(m_Text); }
	}
}
