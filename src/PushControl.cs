/*
 * Registers the device for push messages through Firebase Messaging and passes received messages
 * to a callback. RegisterDevice sets the lock and subscribes to token and message events. The
 * token handler stores the token and clears the lock, so callers can poll IsRegistLock and then
 * read GetToken.
 */
using System;
using Firebase.Messaging;
using GameSystem.Pattern;
using UnityEngine.iOS;

/// <summary>
/// プッシュ通知の登録と受信.
/// </summary>
public class PushControl : Singleton<PushControl>
{
	/// <summary>
	/// 通知から受け取ったパラメータ.
	/// </summary>
	public class tPushCallbackParam
	{
		public MessageReceivedEventArgs m_Mesg;
	}

	// 登録を始めたか
	public bool m_ResisterOK;

	/// <summary>
	/// True from RegisterDevice until a token arrives.
	/// </summary>
	bool m_RegistLock;
	/// <summary>
	/// Empty until a token is received.
	/// </summary>
	string m_Token = string.Empty;

	/// <summary>
	/// 端末を登録する. トークンが届くまで登録中.
	/// </summary>
	public void RegisterDevice(Action<tPushCallbackParam> callback)
	{
		m_RegistLock = true;
		FirebaseMessaging.TokenReceived += (sender, token) =>
		{
			m_Token = token.Token;
			m_RegistLock = false;
		};
		FirebaseMessaging.MessageReceived += (sender, e) =>
		{
			// Each message is wrapped in a new tPushCallbackParam before the callback is called.
			tPushCallbackParam param = new tPushCallbackParam();
			param.m_Mesg = e;
			callback(param);
		};
	}

	/// <summary>
	/// 登録中か.
	/// </summary>
	public bool IsRegistLock()
	{
		return m_RegistLock;
	}

	/// <summary>
	/// 受け取ったトークン.
	/// </summary>
	public string GetToken()
	{
		return m_Token;
	}

	/// <summary>
	/// 届いた通知を消す.
	/// </summary>
	public void clearNotification()
	{
		// Clears delivered remote notifications through Unity's iOS notification services.
		NotificationServices.ClearRemoteNotifications();
	}
}
