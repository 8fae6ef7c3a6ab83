// Host-facing control of the stand-in engine (not part of Unity): scenes, prefabs, frames, keys and messages, for example/ and tests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public static class Host {
		// build() creates the scene's objects; their Awake runs once it returns.
		public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }

		// Resources.Load(path) builds it once, as an asset in no scene; Instantiate copies it into the scene.
		public static void RegisterPrefab(string path, Func<GameObject> build) { Engine.prefabs[path] = build; }

		public static void LoadFirstScene(string name) {
			SceneManager.LoadScene(name);
			Engine.EndOfFrame();
		}

		// One frame of 1/60 s.
		public static void Step() { Engine.Frame(); }

		public static void Run(float seconds) {
			int frames = (int)Math.Ceiling(seconds * 60.0 - 1e-4);
			for (int i = 0; i < frames; i++) Step();
		}

		// Input follows it from the next frame.
		public static void SetKey(KeyCode key, bool down) {
			if (down) Engine.keysWanted.Add(key);
			else Engine.keysWanted.Remove(key);
		}

		public static bool QuitRequested { get { return Engine.quitRequested; } }

		// Destroys every object (DontDestroyOnLoad ones too) without messages, forgets scenes and prefabs, resets time and keys.
		public static void Reset() { Engine.Reset(); }

		// Calls `method` on every script of target that has it (any visibility, no parameter or one; arg converted
		// from a string when needed, the parameter's default when no arg). Exceptions are printed. Returns how many were called.
		public static int Send(GameObject target, string method, object arg = null) { return Engine.Send(target, method, arg); }

		// Every live scene object, active or not, in creation order.
		public static IEnumerable<GameObject> AllObjects { get { return Engine.objects.Where(g => !g.destroyed).ToArray(); } }

		public static string CurrentScene { get { return Engine.currentScene; } }
	}
}
