// Stand-in for UnityEngine's art: Texture, Texture2D, Sprite and AudioClip hold their sizes and nothing to draw.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; } = 2;
		public virtual int height { get; set; } = 2;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		internal Texture2D() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; } = new Texture2D(2, 2);
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; } = 1f;
	}
}
