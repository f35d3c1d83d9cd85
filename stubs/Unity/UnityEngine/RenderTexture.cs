// Stand-in for UnityEngine.RenderTexture: a texture a camera draws into; it holds its size, nothing is drawn.
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		ARGB32 = 0,
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		internal RenderTexture() { }

		/// <summary>The texture that ReadPixels reads from; null is the screen.</summary>
		public static RenderTexture active { get; set; }
	}
}
