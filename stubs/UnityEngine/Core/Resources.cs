// Stand-in for UnityEngine's Resources, ResourceRequest, AsyncOperation and TextAsset: prefabs the host registered, text files, or blank assets.
using System;
using System.IO;

namespace UnityEngine {
	public static class Resources {
		// Untyped: the scripts load their sounds this way (`Resources.Load("x") as AudioClip`), so an unknown
		// path answers a blank AudioClip.
		public static Object Load(string path) { return Find(path, null); }

		public static Object Load(string path, Type systemTypeInstance) { return Find(path, systemTypeInstance); }

		public static T Load<T>(string path) where T : Object { return Find(path, typeof(T)) as T; }

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(Find(path, typeof(T))); }

		// A registered prefab (built once, as an asset), else Resources/PATH.json|.xml|.txt beside the program as a
		// TextAsset, else a blank object of the asked type named after the path. The same answer every time.
		static Object Find(string path, Type type) {
			bool untyped = type == null || type == typeof(Object);
			if (untyped) type = typeof(Object);
			Object found;
			Func<GameObject> build;
			if (type.IsAssignableFrom(typeof(GameObject)) && Engine.prefabs.TryGetValue(path, out build)) {
				string key = "prefab:" + path;
				if (!Engine.loaded.TryGetValue(key, out found)) {
					found = Engine.BuildAsset(build);
					Engine.loaded[key] = found;
				}
				return found;
			}
			if (type.IsAssignableFrom(typeof(TextAsset))) {
				string key = "text:" + path;
				if (Engine.loaded.TryGetValue(key, out found)) return found;
				foreach (string ext in new[] { ".json", ".xml", ".txt" }) {
					string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
					if (!File.Exists(file)) continue;
					found = new TextAsset(File.ReadAllText(file));
					found.name = Leaf(path);
					Engine.loaded[key] = found;
					return found;
				}
			}
			Type made = untyped ? typeof(AudioClip) : type;
			if (made.IsAbstract || made == typeof(GameObject) || typeof(Component).IsAssignableFrom(made)) return null;
			string blankKey = made.FullName + ":" + path;
			if (!Engine.loaded.TryGetValue(blankKey, out found)) {
				found = (Object)Activator.CreateInstance(made, true);
				found.name = Leaf(path);
				Engine.loaded[blankKey] = found;
			}
			return found;
		}

		// An asset is named after its file.
		static string Leaf(string path) { return path.Substring(path.LastIndexOf('/') + 1); }
	}

	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}

	// Loading is immediate here: done from the start.
	public class ResourceRequest : AsyncOperation {
		internal ResourceRequest(Object asset) {
			this.asset = asset;
			isDone = true;
		}

		public Object asset { get; private set; }
	}

	public class TextAsset : Object {
		internal TextAsset() : this("") {}

		internal TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}
}
