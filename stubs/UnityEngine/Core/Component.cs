// Stand-in for UnityEngine's Component and Behaviour: parts attached to a GameObject.
namespace UnityEngine {
	public class Component : Object {
		internal GameObject m_gameObject;
		internal bool activated;   // OnActivated sent and OnDeactivated not yet

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.m_transform; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

		// After Instantiate copied this component's fields from the original.
		internal virtual void OnCopiedFrom(Component original) {}

		// Its object became active in the hierarchy (first activation included), or stopped being active.
		internal virtual void OnActivated() {}
		internal virtual void OnDeactivated() {}

		internal override void ResetCopy() {
			base.ResetCopy();
			activated = false;
		}
	}

	public class Behaviour : Component {
		bool m_enabled = true;

		public bool enabled {
			get { return m_enabled; }
			set {
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour mb) Engine.RefreshEnabled(mb);
			}
		}
	}
}
