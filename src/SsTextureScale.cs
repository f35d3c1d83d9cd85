/*
 * Resizes a texture in place with bilinear filtering. It reads all pixels, computes each new pixel
 * from the four nearest source pixels, then resizes the texture and writes the result.
 */
using UnityEngine;

/// <summary>
/// テクスチャの拡大縮小.
/// </summary>
public static class SsTextureScale
{
	/// <summary>
	/// バイリニア補間でテクスチャをリサイズする.
	/// </summary>
	public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
	{
		var source = texture.GetPixels();
		int width = texture.width;
		int height = texture.height;
		var result = new Color[newWidth * newHeight];
		// Maps corner onto corner: scaling a width of 4 to 7 gives 3/6 = 0.5, so new x 3 samples
		// source x 1.5. A target size of 1 uses 0, which is the first column or row.
		float ratioX = newWidth > 1 ? (float)(width - 1) / (newWidth - 1) : 0f;
		float ratioY = newHeight > 1 ? (float)(height - 1) / (newHeight - 1) : 0f;
		for (int y = 0; y < newHeight; y++)
		{
			int y0 = Mathf.FloorToInt(y * ratioY);
			// Clamped so the last column or row does not read past the edge.
			int y1 = Mathf.Min(y0 + 1, height - 1);
			float fy = y * ratioY - y0;
			for (int x = 0; x < newWidth; x++)
			{
				int x0 = Mathf.FloorToInt(x * ratioX);
				int x1 = Mathf.Min(x0 + 1, width - 1);
				float fx = x * ratioX - x0;
				// Blends the two pixels of each row by fx, then blends the rows by fy.
				var top = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], fx);
				var bottom = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], fx);
				result[y * newWidth + x] = Color.Lerp(top, bottom, fy);
			}
		}
		// The contents are undefined after Resize, which is why the source was read before it and
		// the result is written after it.
		texture.Resize(newWidth, newHeight);
		texture.SetPixels(result);
		texture.Apply();
	}
}
