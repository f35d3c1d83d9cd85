// Stand-in for UnityEngine.Application: the phone the game runs on (Android), its data folder, its log and its quit.
using UnityStandIn;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Each message written through UnityEngine.Debug (and each exception the engine logs), as it is written.</summary>
		public static event LogCallback logMessageReceived;

		static Application() { Engine.Resetting += () => logMessageReceived = null; }

		internal static void RaiseLogMessage(LogEntry entry) { logMessageReceived?.Invoke(entry.message, entry.stackTrace, entry.type); }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string persistentDataPath { get { return Engine.DataFolder; } }

		public static int targetFrameRate { get; set; } = -1;

		public static void Quit() { Engine.Quit(); }

		/// <summary>There is no browser or store here: the address goes to the log, where the player shows it.</summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}
}
