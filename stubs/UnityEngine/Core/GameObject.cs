// Stand-in for UnityEngine.GameObject: a named, tagged node holding components, always with a Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform m_transform;
		internal bool m_active = true;
		internal bool isAsset;       // built by a registered prefab: in no scene
		internal bool dontDestroy;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") {}

		public GameObject(string name) {
			m_name = name;
			Engine.Register(this);
			Attach(new Transform());
		}

		// Without a Transform: Instantiate attaches copies itself.
		internal GameObject(string name, bool bare) {
			m_name = name;
			Engine.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted and stored in this stub, unlike Unity, which throws when the tag
		/// being set is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public bool activeSelf { get { return m_active; } }

		public bool activeInHierarchy {
			get {
				GameObject g = this;
				while (true) {
					if (!g.m_active) return false;
					Transform p = g.m_transform is null ? null : g.m_transform.m_parent;
					if (p is null) return true;
					g = p.m_gameObject;
				}
			}
		}

		public void SetActive(bool value) {
			if (m_active == value) return;
			bool before = activeInHierarchy;
			m_active = value;
			if (Engine.IsLive(this) && before != activeInHierarchy) {
				if (value) Engine.Activate(this);
				else Engine.Sleep(this);
			}
		}

		// Active scene objects only, by plain name.
		public static GameObject Find(string name) {
			foreach (GameObject g in Engine.objects)
				if (!g.destroyed && g.m_name == name && g.activeInHierarchy) return g;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (Engine.IsLive(this) && activeInHierarchy) Engine.Wake(c);
			return c;
		}

		internal void Attach(Component c) {
			c.m_gameObject = this;
			components.Add(c);
			if (c is Transform t) m_transform = t;
			Engine.RegisterComponent(c);
		}

		// AddComponent<RectTransform>(): a new transform of that type takes the old one's place, values and children.
		Transform ReplaceTransform(Type type) {
			Transform old = m_transform;
			if (old.GetType() == type) return old;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.m_pos = old.m_pos;
			t.m_rot = old.m_rot;
			t.m_scale = old.m_scale;
			t.m_parent = old.m_parent;
			t.children = old.children;
			old.children = new List<Transform>();
			foreach (Transform child in t.children) child.m_parent = t;
			if (t.m_parent is not null) {
				List<Transform> siblings = t.m_parent.children;
				siblings[siblings.IndexOf(old)] = t;
			}
			t.m_gameObject = this;
			components[components.IndexOf(old)] = t;
			m_transform = t;
			old.destroyed = true;
			Engine.RegisterComponent(t);
			return t;
		}

		public T GetComponent<T>() {
			foreach (Component c in components)
				if (c is T t) return t;
			return default(T);
		}

		public T[] GetComponents<T>() {
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T t) found.Add(t);
			return found.ToArray();
		}

		// Depth first, self first; only components on objects active in the hierarchy.
		public T GetComponentInChildren<T>() {
			if (activeInHierarchy) {
				foreach (Component c in components)
					if (c is T t) return t;
			}
			foreach (Transform child in m_transform.children) {
				T found = child.m_gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		// This object's components and those of its children, skipping inactive children.
		public T[] GetComponentsInChildren<T>() {
			List<T> found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject g, List<T> found) {
			foreach (Component c in g.components)
				if (c is T t) found.Add(t);
			foreach (Transform child in g.m_transform.children)
				if (child.m_gameObject.m_active) Collect(child.m_gameObject, found);
		}
	}
}
