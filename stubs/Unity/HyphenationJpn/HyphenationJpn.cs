// Stand-in for uGUI-Hyphenation's HyphenationJpn: puts a text into the Text beside it, as given (no Japanese line breaking).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class HyphenationJpn : UIBehaviour
{
	Text m_Text;

	/// <summary>The Text it writes to.</summary>
	public Text _Text
	{
		get
		{
			if (m_Text == null) { m_Text = GetComponent<Text>(); }
			return m_Text;
		}
	}

	public void SetText(string str) { _Text.text = str; }

	/// <summary>The game's variant for talk bubbles; the text goes in as given here too.</summary>
	public void SetText2(string str, bool flag, int maxCharacters, int maxLines) { _Text.text = str; }
}
