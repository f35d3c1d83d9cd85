// Stand-in for UnityEngine.SpriteRenderer: holds the sprite and colour it would draw.
namespace UnityEngine
{
	public sealed class SpriteRenderer : Renderer
	{
		/// <summary>Hidden so that a scene build leaves it null, as a new SpriteRenderer has no sprite.</summary>
		[SerializeField, HideInInspector] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
