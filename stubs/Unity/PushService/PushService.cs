// Stand-in for the device's side of push notifications: this install's token (made at the first registration and kept in
// the phone's storage, as the device keeps it), the notifications delivered to the device, and Unity's call that clears them.
using System;
using System.Collections.Generic;
using System.IO;
using Firebase.Messaging;

namespace UnityStandIn
{
	public static class PushService
	{
		/// <summary>The senders of the notifications on the device, until cleared.</summary>
		public static readonly List<string> Delivered = new List<string>();

		static PushService() { Engine.Resetting += Delivered.Clear; }

		/// <summary>This install's token: made once, then kept.</summary>
		internal static string Token()
		{
			var file = Path.Combine(Engine.DataFolder, "PushToken");
			if (!File.Exists(file)) { File.WriteAllText(file, Guid.NewGuid().ToString("N")); }
			return File.ReadAllText(file);
		}

		/// <summary>A notification from this sender reaches the device, and the game's listener if it has one.</summary>
		public static void Deliver(string from)
		{
			Delivered.Add(from);
			FirebaseMessaging.Raise(from);
		}
	}
}

namespace UnityEngine.iOS
{
	public static class NotificationServices
	{
		public static void ClearRemoteNotifications() { UnityStandIn.PushService.Delivered.Clear(); }
	}
}
