// Stand-in for UnityEngine.UI.Image: keeps its sprite and fill amount, draws nothing.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		/// <summary>How much of a filled image shows, from 0 to 1.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}
}
