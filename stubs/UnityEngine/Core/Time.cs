// Stand-in for UnityEngine.Time: frames of 1/60 s; scaled time follows timeScale.
namespace UnityEngine {
	public static class Time {
		public static float deltaTime { get { return Engine.deltaTime; } }
		public static float time { get { return (float)Engine.time; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
		public static float timeSinceLevelLoad { get { return (float)Engine.levelTime; } }

		// Real time since the start, whatever timeScale is.
		internal static float unscaledTime { get { return (float)Engine.unscaledTime; } }
	}
}
