// Stand-in for the Unity engine: Debug. Messages go to EngineLoop.Log (the console by default);
// logged exceptions are also kept in EngineLoop.LoggedExceptions.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Always true in this stub. Unity gives true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild => true;

		public static void Log(object message) => Write("", message);
		public static void Log(object message, Object context) => Write("", message);
		public static void LogWarning(object message) => Write("Warning: ", message);
		public static void LogWarning(object message, Object context) => Write("Warning: ", message);
		public static void LogError(object message) => Write("Error: ", message);
		public static void LogError(object message, Object context) => Write("Error: ", message);
		public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));

		public static void LogException(Exception exception) => LogException(exception, null);

		public static void LogException(Exception exception, Object context)
		{
			lock (EngineLoop.LoggedExceptions) EngineLoop.LoggedExceptions.Add(exception);
			Write("Exception: ", exception);
		}

		static void Write(string prefix, object message)
		{
			string text = message is null ? "Null" : message.ToString();
			lock (EngineLoop.Log) EngineLoop.Log.WriteLine(prefix + text);
		}
	}
}
