/*
 * Pairs an option item's name with its image texture; the constructor fills both public fields.
 */
using UnityEngine;

namespace Game.Page
{
	/// <summary>
	/// オプション項目の画像 (option/category.json の項目名と、その画像).
	/// </summary>
	public class ModelImage
	{
		public string name;
		public Texture2D image;

		public ModelImage(string name, Texture2D image)
		{
			this.name = name;
			this.image = image;
		}
	}
}
