// Stand-in for the Unity player loop: the scene's objects, the frame phases, life-cycle messages, destroys, scene loads and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	internal static class Engine {
		internal const float FrameTime = 1f / 60f;

		internal static readonly List<GameObject> objects = new List<GameObject>();      // scene objects, creation order
		internal static readonly List<Component> components = new List<Component>();     // their components, in the order added
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Timer> timers = new List<Timer>();                 // Invoke and clip end events
		static readonly List<Object> destroyQueue = new List<Object>();

		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();   // Resources answers, by path

		internal static int frame;
		internal static double time, levelTime, unscaledTime;
		internal static float timeScale = 1f, deltaTime = FrameTime;
		internal static bool building, buildingAsset, quitRequested;
		internal static string currentScene, pendingScene;
		internal static HashSet<KeyCode> keysWanted = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		internal static Gyroscope gyro;

		internal sealed class Timer {
			internal double due;
			internal int frame;
			internal Object owner;
			internal Action action;
		}

		// A script method found by name: 0 or 1 parameter.
		internal sealed class Message {
			internal MethodInfo method;
			internal Type param;
		}

		static readonly Dictionary<(Type, string, bool), Message> methodCache = new Dictionary<(Type, string, bool), Message>();
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// ---- registration and activation ----

		internal static void Register(GameObject go) {
			go.isAsset = buildingAsset;
			if (!go.isAsset) objects.Add(go);
		}

		internal static void RegisterComponent(Component c) {
			if (!c.m_gameObject.isAsset) components.Add(c);
		}

		// A scene object whose activation changes are followed (assets never wake).
		internal static bool IsLive(GameObject go) { return !go.isAsset && !go.destroyed; }

		// The component's object is active in the hierarchy: Awake (once), OnEnable, activation hook.
		// Inside a scene build new components wait for the build to finish.
		internal static void Wake(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (building) {
				if (mb is not null && mb.awoken) RefreshEnabled(mb);
				return;
			}
			if (mb is not null) {
				if (!mb.awoken) {
					mb.awoken = true;
					SendMessage(mb, "Awake");
				}
				RefreshEnabled(mb);
			}
			if (!c.activated && !c.destroyed && c.m_gameObject.activeInHierarchy) {
				c.activated = true;
				c.OnActivated();
			}
		}

		// Sends OnEnable / OnDisable when "awake, enabled and active" changes.
		internal static void RefreshEnabled(MonoBehaviour mb) {
			bool on = mb.awoken && !mb.destroyed && mb.enabled && IsLive(mb.m_gameObject) && mb.m_gameObject.activeInHierarchy;
			if (on == mb.live) return;
			mb.live = on;
			SendMessage(mb, on ? "OnEnable" : "OnDisable");
		}

		// go just became active in the hierarchy.
		internal static void Activate(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (!go.activeInHierarchy) return;
				if (!c.destroyed) Wake(c);
			}
			foreach (Transform child in go.m_transform.children.ToArray())
				if (child.m_gameObject.activeInHierarchy) Activate(child.m_gameObject);
		}

		// go just became inactive in the hierarchy: its scripts stop (coroutines too) and get OnDisable.
		internal static void Sleep(GameObject go) {
			foreach (Component c in go.components.ToArray()) Disable(c);
			foreach (Transform child in go.m_transform.children.ToArray())
				if (child.m_gameObject.m_active) Sleep(child.m_gameObject);
		}

		static void Disable(Component c) {
			if (c is MonoBehaviour mb) {
				StopAll(mb);
				if (mb.live) {
					mb.live = false;
					SendMessage(mb, "OnDisable");
				}
			}
			if (c.activated) {
				c.activated = false;
				c.OnDeactivated();
			}
		}

		// ---- the frame ----

		internal static void Frame() {
			frame++;
			unscaledTime += FrameTime;
			// Every frame lasts exactly 1/60 s of unscaled time here, and deltaTime is that times
			// timeScale; Unity measures each real frame, so its deltaTime varies.
			deltaTime = FrameTime * timeScale;
			time += deltaTime;
			levelTime += deltaTime;
			keysBefore = keysNow;
			keysNow = new HashSet<KeyCode>(keysWanted);

			for (int i = 0; i < components.Count; i++) {
				if (components[i] is MonoBehaviour mb && !mb.started && CanRun(mb)) {
					mb.started = true;
					SendMessage(mb, "Start");
				}
			}
			// FixedUpdate runs exactly once per frame here, right after the Start calls, unlike
			// Unity, which runs it on its own fixed timestep zero or more times per frame.
			Tick("FixedUpdate");
			Tick("Update");
			RunCoroutines();
			RunTimers();
			Tick("LateUpdate");
			EndOfFrame();
		}

		static bool CanRun(MonoBehaviour mb) {
			return mb.awoken && !mb.destroyed && mb.enabled && mb.m_gameObject.activeInHierarchy;
		}

		static void Tick(string message) {
			int n = components.Count;
			for (int i = 0; i < n; i++) {
				if (!(components[i] is MonoBehaviour mb) || !mb.started || !CanRun(mb)) continue;
				Message m = FindMethod(mb.GetType(), message, false);
				if (m != null) Call(mb, m, null);
			}
		}

		internal static void EndOfFrame() {
			FlushDestroys();
			if (pendingScene != null) LoadNow(pendingScene);
		}

		// ---- coroutines and timers ----

		static void RunCoroutines() {
			int n = coroutines.Count;
			for (int i = 0; i < n; i++) {
				Coroutine c = coroutines[i];
				if (!c.done && Ready(c)) Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static bool Ready(Coroutine c) {
			if (c.owner.destroyed) {
				Stop(c);
				return false;
			}
			if (frame < c.resumeFrame) return false;
			object w = c.waitFor;
			if (w is WaitForSeconds) return time >= c.resumeTime - 1e-6;
			if (w is Coroutine sub) return sub.done;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		// Runs the routine up to its next yield and notes what it waits for.
		internal static void Advance(Coroutine c) {
			while (true) {
				bool more;
				try {
					more = c.routine.MoveNext();
				} catch (Exception ex) {
					Report(ex);
					more = false;
				}
				if (c.done) return;   // stopped from inside
				if (!more) {
					Finish(c);
					return;
				}
				object y = c.routine.Current;
				c.waitFor = y;
				c.resumeFrame = frame + 1;
				if (y is WaitForSeconds w) {
					c.resumeTime = time + w.seconds;
				} else if (y is IEnumerator nested) {
					Coroutine sub = c.owner.StartCoroutine(nested);
					c.waitFor = sub;
					if (sub == null || sub.done) continue;
					sub.waiter = c;
				} else if (y is Coroutine other) {
					if (other.done) continue;
					other.waiter = c;
				}
				return;
			}
		}

		// A finished routine resumes the one waiting for it at once.
		static void Finish(Coroutine c) {
			c.done = true;
			c.owner.routines.Remove(c);
			Coroutine w = c.waiter;
			c.waiter = null;
			if (w != null && !w.done && ReferenceEquals(w.waitFor, c)) Advance(w);
		}

		internal static void Stop(Coroutine c) {
			c.done = true;
			c.owner.routines.Remove(c);
		}

		static void StopAll(MonoBehaviour mb) {
			foreach (Coroutine c in mb.routines) c.done = true;
			mb.routines.Clear();
		}

		internal static void Schedule(Object owner, float delay, Action action) {
			timers.Add(new Timer { due = time + delay, frame = frame, owner = owner, action = action });
		}

		// Due timers in time order (those set this frame wait for the next one).
		static void RunTimers() {
			List<Timer> due = timers.Where(t => t.frame < frame && time >= t.due - 1e-6).OrderBy(t => t.due).ToList();
			if (due.Count == 0) return;
			timers.RemoveAll(t => due.Contains(t));
			foreach (Timer t in due)
				if (!t.owner.destroyed) t.action();
		}

		// ---- messages ----

		// A method by name, any visibility, declared anywhere between the script's class and MonoBehaviour,
		// with no parameter or one (the one-parameter form preferred when an argument is given).
		internal static Message FindMethod(Type type, string name, bool withArg) {
			(Type, string, bool) key = (type, name, withArg);
			Message found;
			if (methodCache.TryGetValue(key, out found)) return found;
			MethodInfo zero = null, one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && zero == null) zero = m;
					else if (n == 1 && one == null) one = m;
				}
			}
			MethodInfo pick = withArg ? (one ?? zero) : (zero ?? one);
			if (pick != null) {
				ParameterInfo[] ps = pick.GetParameters();
				found = new Message { method = pick, param = ps.Length == 0 ? null : ps[0].ParameterType };
			}
			methodCache[key] = found;
			return found;
		}

		internal static void SendMessage(MonoBehaviour mb, string name) {
			Message m = FindMethod(mb.GetType(), name, false);
			if (m != null) Call(mb, m, null);
		}

		// Calls a script method; a returned IEnumerator runs as a coroutine. Script exceptions are printed, as Unity logs them.
		internal static void Call(MonoBehaviour mb, Message m, object arg) {
			try {
				object result = m.method.Invoke(mb, m.param == null ? null : new object[] { ConvertArg(arg, m.param) });
				if (result is IEnumerator routine) mb.StartCoroutine(routine);
			} catch (Exception ex) {
				Report(ex);
			}
		}

		internal static void Report(Exception ex) {
			while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
			Console.WriteLine("exception: " + ex);
		}

		internal static object ConvertArg(object arg, Type type) {
			if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(arg)) return arg;
			if (type.IsEnum) return arg is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, arg);
			return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
		}

		internal static int Send(GameObject target, string method, object arg) {
			if (target == null) return 0;
			int count = 0;
			foreach (Component c in target.components.ToArray()) {
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				Message m = FindMethod(mb.GetType(), method, arg != null);
				if (m == null) continue;
				count++;
				Call(mb, m, arg);
			}
			return count;
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object o) {
			if (o == null || o.destroyQueued) return;
			o.destroyQueued = true;
			destroyQueue.Add(o);
		}

		static void FlushDestroys() {
			while (destroyQueue.Count > 0) {
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
			timers.RemoveAll(t => t.owner.destroyed);
		}

		// A GameObject goes with its children and components: OnDisable for all, then OnDestroy.
		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject go) {
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray()) Disable(c);
				foreach (GameObject g in tree) {
					foreach (Component c in g.components.ToArray()) {
						if (c is MonoBehaviour mb && mb.awoken) SendMessage(mb, "OnDestroy");
						c.destroyed = true;
					}
					g.destroyed = true;
				}
				Transform t = go.m_transform;
				if (t.m_parent is not null) t.m_parent.children.Remove(t);
				t.m_parent = null;
			} else if (o is Component c) {
				if (c is Transform) return;   // Unity refuses: destroy the GameObject instead
				Disable(c);
				if (c is MonoBehaviour mb && mb.awoken) SendMessage(mb, "OnDestroy");
				c.destroyed = true;
				c.m_gameObject.components.Remove(c);
			} else {
				o.destroyed = true;
			}
		}

		static void CollectTree(GameObject go, List<GameObject> tree) {
			tree.Add(go);
			foreach (Transform child in go.m_transform.children) CollectTree(child.m_gameObject, tree);
		}

		// ---- scenes and assets ----

		// Unloads every root not marked DontDestroyOnLoad, builds the scene, then wakes what it made, in the order it was added.
		internal static void LoadNow(string name) {
			pendingScene = null;
			Action build = scenes[name];
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.m_transform.m_parent is null && !go.dontDestroy) DestroyNow(go);
			FlushDestroys();
			currentScene = name;
			levelTime = 0;
			int start = components.Count;
			building = true;
			try {
				build();
			} finally {
				building = false;
			}
			int end = components.Count;
			// Awake and OnEnable go out one component at a time, in the order the build added
			// them; Unity promises no order between objects of a loaded scene.
			for (int i = start; i < end && i < components.Count; i++) {
				Component c = components[i];
				if (!c.destroyed && c.m_gameObject.activeInHierarchy) Wake(c);
			}
		}

		// Runs a prefab builder: what it makes is an asset (in no scene).
		internal static GameObject BuildAsset(Func<GameObject> build) {
			bool was = buildingAsset;
			buildingAsset = true;
			try {
				return build();
			} finally {
				buildingAsset = was;
			}
		}

		internal static void Reset() {
			foreach (GameObject g in objects) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			foreach (Object o in loaded.Values) o.destroyed = true;
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			timers.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			prefabs.Clear();
			loaded.Clear();
			frame = 0;
			time = levelTime = unscaledTime = 0;
			timeScale = 1f;
			deltaTime = FrameTime;
			building = buildingAsset = quitRequested = false;
			currentScene = pendingScene = null;
			keysWanted.Clear();
			keysNow = new HashSet<KeyCode>();
			keysBefore = new HashSet<KeyCode>();
			gyro = null;
			UnityEngine.Social.Reset();
			UnityEngine.Purchasing.UnityPurchasing.Reset();
			GooglePlayGames.PlayGamesPlatform.Reset();
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if (source is null && original is Component oc) source = oc.m_gameObject;
			if (source is null) {
				Object copy = original.CloneRaw();
				copy.ResetCopy();
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(source, null, map, pairs);
			root.m_name = source.m_name + "(Clone)";
			Transform rt = root.m_transform, st = source.m_transform;
			rt.m_pos = place ? position : st.position;
			rt.m_rot = place ? rotation : st.rotation;
			foreach (KeyValuePair<Component, Component> p in pairs) Remap(p.Value, map);
			foreach (KeyValuePair<Component, Component> p in pairs) p.Value.OnCopiedFrom(p.Key);
			if (IsLive(root) && root.m_active) Activate(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
			GameObject g = new GameObject(source.m_name, true);
			g.tag = source.tag;
			g.m_active = source.m_active;
			map[source] = g;
			foreach (Component sc in source.components) {
				Component cc = (Component)sc.CloneRaw();
				cc.ResetCopy();
				map[sc] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(sc, cc));
				g.Attach(cc);
				if (cc is Transform t && parent is not null) {
					t.m_parent = parent;
					parent.children.Add(t);
				}
			}
			foreach (Transform child in source.m_transform.children) CopyTree(child.m_gameObject, g.m_transform, map, pairs);
			return g;
		}

		// References to objects of the copied tree now point at their copies; arrays and Lists are copied too.
		static void Remap(Component c, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in Fields(c.GetType())) {
				object v = f.GetValue(c);
				if (v == null) continue;
				object n = RemapValue(v, map);
				if (!ReferenceEquals(n, v)) f.SetValue(c, n);
			}
		}

		static object RemapValue(object v, Dictionary<Object, Object> map) {
			Object mapped;
			if (v is Object o) return map.TryGetValue(o, out mapped) ? mapped : v;
			if (v is Array a && a.Rank == 1) {
				Array b = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < b.Length; i++)
						if (b.GetValue(i) is Object e && map.TryGetValue(e, out mapped)) b.SetValue(mapped, i);
				return b;
			}
			Type type = v.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object e in (IList)v) list.Add(e is Object eo && map.TryGetValue(eo, out mapped) ? mapped : e);
				return list;
			}
			return v;
		}

		// Reference-type instance fields up the class chain, leaving out the engine's own bookkeeping.
		static FieldInfo[] Fields(Type type) {
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType) {
				if (t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(Animator)) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.FieldType.IsValueType && f.FieldType != typeof(string)) list.Add(f);
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}
	}
}
