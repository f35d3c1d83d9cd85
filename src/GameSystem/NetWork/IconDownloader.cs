/*
 * Downloads images by URL and hands each to a callback, keeping every texture whose request had no
 * network or HTTP error in a per-instance dictionary. A later call with the same URL gets the
 * cached texture at once instead of starting another download coroutine. The RawImage overload
 * wraps the callback overload and skips the assignment when the image reference is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameSystem.Pattern;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace GameSystem.NetWork
{
	/// <summary>
	/// アイコン画像のダウンロードとキャッシュ.
	/// </summary>
	public class IconDownloader : SingletonMonoBehaviour<IconDownloader>
	{
		/// <summary>
		/// Keyed by the exact URL string; entries are only added, never removed.
		/// </summary>
		Dictionary<string, Texture2D> m_Cache = new Dictionary<string, Texture2D>();

		public void CacheOrDownload(string url, RawImage image)
		{
			CacheOrDownload(url, (texture) =>
			{
				if (image != null)
				{
					image.texture = texture;
				}
			});
		}

		public void CacheOrDownload(string url, Action<Texture2D> callback)
		{
			Texture2D texture;
			if (m_Cache.TryGetValue(url, out texture))
			{
				callback(texture);
				return;
			}
			StartCoroutine(Download(url, callback));
		}

		IEnumerator Download(string url, Action<Texture2D> callback)
		{
			var texture = new Texture2D(2, 2);
			texture.name = url;
			using (var request = UnityWebRequest.Get(url))
			{
				yield return request.SendWebRequest();
				if (!request.isNetworkError && !request.isHttpError)
				{
					texture.LoadImage(request.downloadHandler.data);
					m_Cache[url] = texture;
				}
			}
			// The callback runs even after a failed request, receiving the blank 2x2 texture,
			// which is not cached, so the next call for that URL downloads again.
			callback(texture);
		}
	}
}
