// Stand-in for UnityEngine.Debug: messages go to standard output; drawing and breaking do nothing.
using System;

namespace UnityEngine {
	public static class Debug {
		public static bool developerConsoleVisible { get; set; }
		/// <summary>
		/// Always true in this stub; Unity gives true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Console.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.WriteLine("warning: " + Text(message)); }
		public static void LogError(object message) { Console.WriteLine("error: " + Text(message)); }
		public static void LogException(Exception exception) { Console.WriteLine("exception: " + exception); }

		public static void Break() {}
		public static void DebugBreak() {}
		public static void ClearDeveloperConsole() {}
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) {}
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) {}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
