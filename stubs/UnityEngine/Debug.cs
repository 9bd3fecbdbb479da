// Stand-in for the Unity engine's Debug: the log goes to the console, one line a message.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		// A release build unless the GAME_DEBUG_BUILD setting says otherwise.
		public static bool isDebugBuild { get { return Environment.GetEnvironmentVariable("GAME_DEBUG_BUILD") == "1"; } }

		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}
}
