// Stand-in for UnityEngine.UI.RawImage: keeps its texture, draws nothing.
namespace UnityEngine.UI
{
	public class RawImage : Graphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set { m_Texture = value; }
		}
	}
}
