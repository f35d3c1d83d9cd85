/*
 * Opens the app's store page with Application.OpenURL and a fixed market address.
 */
using UnityEngine;

/// <summary>
/// ストアのアプリページを開く.
/// </summary>
public static class UniStoreOpener
{
	const string STORE_URL = "market://details?id=jp.cysavio.hoshitomo";

	public static void OpenStore()
	{
		Application.OpenURL(STORE_URL);
	}
}
