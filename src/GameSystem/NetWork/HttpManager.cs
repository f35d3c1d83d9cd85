/*
 * Sends form POST requests as coroutines on the singleton instance and counts the requests in
 * flight. A network error opens one shared retry dialog and loops. Each request waits in
 * NetWorkRetry until the dialog's callback clears the lock, then resends. HTTP errors are not
 * retried, and the callback then receives null.
 */
using System;
using System.Collections;
using Game;
using GameSystem.Pattern;
using GameSystem.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace GameSystem.NetWork
{
	/// <summary>
	/// 通信管理.
	/// 通信できなければリトライダイアログを出して再送する.
	/// </summary>
	public class HttpManager : SingletonMonoBehaviour<HttpManager>
	{
		/// <summary>
		/// Raised by WebRequest and lowered when a request finishes or is cancelled; isBusy reads
		/// it.
		/// </summary>
		static int s_RequestCount;
		// リトライダイアログを表示中
		static bool s_RetryLock;

		/// <summary>
		/// 通信中か.
		/// </summary>
		public bool isBusy
		{
			get { return s_RequestCount > 0; }
		}

		/// <summary>
		/// 通信して、結果をコールバックする (null: 失敗).
		/// </summary>
		public static Coroutine WebRequest(string url, WWWForm form, Action<DownloadHandler> callback)
		{
			s_RequestCount++;
			return Instance.StartCoroutine(Request(url, form, callback));
		}

		static IEnumerator Request(string url, WWWForm form, Action<DownloadHandler> callback)
		{
			while (true)
			{
				yield return NetWorkRetry();
				using (var request = UnityWebRequest.Post(url, form))
				{
					yield return request.SendWebRequest();

					// A connection-level failure disposes the request, which is resent once the
					// retry dialog closes; the count stays raised meanwhile.
					if (request.isNetworkError)
					{
						OpenRetryDialog();
						continue;
					}

					s_RequestCount--;
					// 通信ログ (デバッグウィンドウに表示)
					UnityEngine.Debug.Log(url + " " + System.Text.Encoding.UTF8.GetString(form.data) + "\n" + (request.isHttpError ? request.error : request.downloadHandler.text));
					callback(request.isHttpError ? null : request.downloadHandler);
					yield break;
				}
			}
		}

		/// <summary>
		/// Stopping the coroutine means its callback never runs.
		/// </summary>
		public static void CancelRequest(Coroutine coroutine)
		{
			if (coroutine == null)
			{
				return;
			}
			Instance.StopCoroutine(coroutine);
			s_RequestCount--;
		}

		public static void ResetRequestCount()
		{
			s_RequestCount = 0;
		}

		/// <summary>
		/// 通信エラーの再試行待ち (リトライダイアログの間).
		/// </summary>
		public static IEnumerator NetWorkRetry()
		{
			while (s_RetryLock)
			{
				yield return null;
			}
		}

		static void OpenRetryDialog()
		{
			// Several failing requests share one dialog, and later ones just wait in NetWorkRetry.
			if (s_RetryLock)
			{
				return;
			}
			s_RetryLock = true;
			SingletonMonoBehaviour<PopupManager>.Instance.OpenDialogBox(
				Texts.get(Texts.Category.Error, Texts.Family.Dialog, 500),
				Texts.get(Texts.Category.Error, Texts.Family.UI, 500),
				Texts.get(Texts.Category.Error, Texts.Family.Etc, 500),
				NetworkRetryLockReset);
		}

		public static void NetworkRetryLockReset()
		{
			s_RetryLock = false;
		}
	}
}
