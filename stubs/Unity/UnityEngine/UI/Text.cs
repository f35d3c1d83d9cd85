// Stand-in for UnityEngine.UI.Text: keeps its text; its preferred height counts the lines (no wrapping, nothing drawn).
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		[SerializeField] float m_LineSpacing = 1f;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		/// <summary>The height the text needs: its lines (each "\n" starts one) times the font size and line spacing. Lines are not wrapped at the width.</summary>
		public virtual float preferredHeight
		{
			get
			{
				if (m_Text.Length == 0) { return 0f; }
				return (m_Text.Split('\n').Length) * m_FontSize * m_LineSpacing;
			}
		}
	}
}
