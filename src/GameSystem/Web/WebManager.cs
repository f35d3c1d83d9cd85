/*
 * Shows a page view as a child of this singleton: an object holding a text that displays the given
 * url, and a close button. Clicking close destroys the view and then calls onClose, if one was
 * given.
 */
using System;
using GameSystem.Pattern;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.Web
{
	using Text = UnityEngine.UI.Text;

	/// <summary>
	/// Webページの表示.
	/// </summary>
	public class WebManager : SingletonMonoBehaviour<WebManager>
	{
		public void Show(string url, Action onClose = null)
		{
			var view = new GameObject("WebView", typeof(RectTransform));
			// With false, the view keeps its local layout values under the manager.
			view.transform.SetParent(transform, false);
			var address = new GameObject("Url", typeof(Text));
			address.transform.SetParent(view.transform, false);
			address.GetComponent<Text>().text = url;
			var close = new GameObject("Close", typeof(Button));
			close.transform.SetParent(view.transform, false);
			close.GetComponent<Button>().onClick.AddListener(() =>
			{
				Destroy(view);
				if (onClose != null)
				{
					onClose();
				}
			});
		}
	}
}
