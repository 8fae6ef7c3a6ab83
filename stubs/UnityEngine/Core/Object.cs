// Stand-in for UnityEngine.Object: a named engine object with Unity's "fake null" (a destroyed object compares == null).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		static int s_nextId;

		internal int m_id = ++s_nextId;
		internal string m_name = "";
		internal bool destroyed, destroyQueued;

		public Object() {}

		// A component shares its GameObject's name.
		public string name {
			get {
				Component c = this as Component;
				return c is not null && c.m_gameObject is not null ? c.m_gameObject.m_name : m_name;
			}
			set {
				Component c = this as Component;
				if (c is not null && c.m_gameObject is not null) c.m_gameObject.m_name = value;
				else m_name = value;
			}
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) { Engine.QueueDestroy(obj); }

		// Marks the object's GameObject; only a root (and all below it) survives a scene load.
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject;
			if (go is null && target is Component c) go = c.m_gameObject;
			if (go is not null) go.dontDestroy = true;
		}

		public static Object Instantiate(Object original) { return Engine.Instantiate(original, false, Vector3.zero, Quaternion.identity); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Engine.Instantiate(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		// Components on active scene objects, in the order they were added (one still in its Awake included).
		public static T FindObjectOfType<T>() where T : Object {
			foreach (Component c in Engine.components)
				if (c is T t && !c.destroyed && c.m_gameObject.activeInHierarchy) return t;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (Component c in Engine.components)
				if (c is T t && !c.destroyed && c.m_gameObject.activeInHierarchy) found.Add(t);
			return found.ToArray();
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o is not null && !o.destroyed; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		internal Object CloneRaw() { return (Object)MemberwiseClone(); }

		// Called on a fresh field-by-field copy: the copy is a new, live object.
		internal virtual void ResetCopy() {
			m_id = ++s_nextId;
			destroyed = false;
			destroyQueued = false;
		}
	}
}
