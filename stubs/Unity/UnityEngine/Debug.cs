// Stand-in for UnityEngine.Debug: messages go to the stand-in's log, which the player shows.
using System;
using UnityStandIn;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log(LogType.Log, message?.ToString() ?? "Null", Environment.StackTrace); }

		public static void LogWarning(object message) { Engine.Log(LogType.Warning, message?.ToString() ?? "Null", Environment.StackTrace); }

		public static void LogError(object message) { Engine.Log(LogType.Error, message?.ToString() ?? "Null", Environment.StackTrace); }
	}
}
