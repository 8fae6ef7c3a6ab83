// Stand-in for UnityEngine.SceneManagement.SceneManager: scenes are the builders the host registered.
using System;

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// Loads at the end of the frame.
		public static void LoadScene(string sceneName) {
			if (sceneName == null || !Engine.scenes.ContainsKey(sceneName))
				throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
			Engine.pendingScene = sceneName;
		}
	}
}
