// Stand-in for Firebase Cloud Messaging (Firebase.Messaging), the device's push service: a listener of TokenReceived gets
// this install's token a frame later; a notification that the player delivers (UnityStandIn.PushService) is raised as MessageReceived.
using System;
using UnityStandIn;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add { Engine.Later(() => value(null, new TokenReceivedEventArgs { Token = PushService.Token() })); }
			remove { }
		}

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		static FirebaseMessaging() { Engine.Resetting += () => MessageReceived = null; }

		internal static void Raise(string from)
		{
			MessageReceived?.Invoke(null, new MessageReceivedEventArgs { Message = new FirebaseMessage { From = from } });
		}
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; internal set; }
	}

	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; internal set; }
	}

	public sealed class FirebaseMessage
	{
		public string From { get; internal set; }
	}
}
