using System;
using GameSystem.Pattern;

/// <summary>
/// プッシュ通知の登録.
/// This build has no push service on the device: registration ends at once and gives no token,
/// so Startup goes on after its wait, and no notification ever calls back.
/// </summary>
public class PushControl : Singleton<PushControl>
{
	/// <summary>
	/// 通知から受け取ったパラメータ.
	/// </summary>
	public class tPushCallbackParam
	{
		public tMessageEvent m_Mesg;
	}

	public class tMessageEvent
	{
		public tMessage Message;
	}

	public class tMessage
	{
		public string From;
	}

	public bool m_ResisterOK;

	/// <summary>
	/// 端末を登録する (no push service here: nothing will call back).
	/// </summary>
	public void RegisterDevice(Action<tPushCallbackParam> callback)
	{
	}

	/// <summary>
	/// 登録中か.
	/// </summary>
	public bool IsRegistLock()
	{
		return false;
	}

	public string GetToken()
	{
		return string.Empty;
	}

	public void clearNotification()
	{
	}
}
